/*
 * Reports the outcome of applying a license: either success carrying license data or failure
 * carrying an error message. Both are built only through the two static factories, since the
 * constructors are private.
 */
namespace MightyViewer.License
{
    public class LicenseApplyingResult
    {
       private LicenseApplyingResult(string message)
        {
            Success = false;
            Error = message;
        }

        private LicenseApplyingResult(LicenseData data)
        {
            Data = data;
            Success = true;
        }

        public bool Success { get; }
        /// <summary>
        /// Error and Data stay settable after construction, but Success is fixed by whichever
        /// constructor ran.
        /// </summary>
        public string Error { get; set; }
        public LicenseData Data { get; set; }


        public static LicenseApplyingResult SuccessResult(LicenseData data)
        {
            return new LicenseApplyingResult(data);
        }

        public static LicenseApplyingResult ErrorResult(string msg)
        {
            return new LicenseApplyingResult(msg);
        }
    }
}
