// Stand-in for Prism (not served here): Prism.Common (ObservableObject<T>) and a value conversion helper.
using System.Globalization;
using Prism.Mvvm;

namespace Prism.Common;

public class ObservableObject<T> : BindableBase
{
    private T _value;

    public T Value
    {
        get => _value;
        set => SetProperty(ref _value, value);
    }
}

internal static class ValueConverter
{
    // null -> default(T); a T as it is; else an enum or IConvertible conversion (nullable types included).
    public static T Convert<T>(object value)
    {
        if (value is null) return default;
        if (value is T typed) return typed;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (type.IsEnum) return (T)(value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value));
        return (T)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
