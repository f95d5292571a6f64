/*
 * Implementers expose a single ICollectionView through View.
 */
using System.ComponentModel;

namespace MightyViewer.ViewModels.WorkstationsList;

public interface IWorkstationsListViewSource
{
    ICollectionView View { get; }
}
