// Stand-in for GongSolutions.Wpf.DragDrop (not served here): dragging items within ItemsControls.
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop;

public interface IDropTarget { void DragOver(IDropInfo dropInfo); void Drop(IDropInfo dropInfo); }

/// <summary>
/// Carries only four of the library's IDropInfo members; TargetItem, InsertPosition and DragInfo
/// are absent.
/// </summary>
public interface IDropInfo
{
    object Data { get; }
    IEnumerable TargetCollection { get; }
    int InsertIndex { get; }
    DragDropEffects Effects { get; set; }
}

public class DropInfo(object data, IEnumerable targetCollection, int insertIndex) : IDropInfo
{
    public object Data { get; } = data;
    public IEnumerable TargetCollection { get; } = targetCollection;
    public int InsertIndex { get; } = insertIndex;
    public DragDropEffects Effects { get; set; }
}

public class DefaultDropHandler : IDropTarget
{
    /// <summary>
    /// Unlike gong-wpf-dragdrop's default handler, which also moves or copies items dropped from
    /// another collection, this one accepts only data already in the target list, so it can only
    /// reorder.
    /// </summary>
    public void DragOver(IDropInfo dropInfo) => dropInfo.Effects =
        dropInfo.Data != null && dropInfo.TargetCollection is IList list && list.Contains(dropInfo.Data)
            ? DragDropEffects.Move : DragDropEffects.None;

    public void Drop(IDropInfo dropInfo)
    {
        if (dropInfo.Data == null || dropInfo.TargetCollection is not IList list) return;
        var oldIndex = list.IndexOf(dropInfo.Data);
        if (oldIndex < 0) return;
        var index = oldIndex < dropInfo.InsertIndex ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;
        list.RemoveAt(oldIndex);
        list.Insert(Math.Clamp(index, 0, list.Count), dropInfo.Data);
        dropInfo.Effects = DragDropEffects.Move;
    }
}

public static class DragDrop
{
    private const string Format = "GongSolutions.Wpf.DragDrop.Item";
    private static object _dragItem;
    private static Point _dragStart;

    public static readonly DependencyProperty IsDragSourceProperty = Attached("IsDragSource", typeof(bool), false, OnIsDragSourceChanged);
    public static readonly DependencyProperty IsDropTargetProperty = Attached("IsDropTarget", typeof(bool), false, OnIsDropTargetChanged);
    public static readonly DependencyProperty DropHandlerProperty = Attached("DropHandler", typeof(IDropTarget), null, null);
    public static IDropTarget DefaultDropHandler { get; } = new DefaultDropHandler();

    public static bool GetIsDragSource(UIElement e) => (bool)e.GetValue(IsDragSourceProperty);
    public static void SetIsDragSource(UIElement e, bool value) => e.SetValue(IsDragSourceProperty, value);
    public static bool GetIsDropTarget(UIElement e) => (bool)e.GetValue(IsDropTargetProperty);
    public static void SetIsDropTarget(UIElement e, bool value) => e.SetValue(IsDropTargetProperty, value);
    public static IDropTarget GetDropHandler(UIElement e) => (IDropTarget)e.GetValue(DropHandlerProperty);
    public static void SetDropHandler(UIElement e, IDropTarget value) => e.SetValue(DropHandlerProperty, value);

    private static DependencyProperty Attached(string name, Type type, object value, PropertyChangedCallback changed) =>
        DependencyProperty.RegisterAttached(name, type, typeof(DragDrop), new PropertyMetadata(value, changed));

    private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ItemsControl c) return;
        if ((bool)e.NewValue) { c.PreviewMouseLeftButtonDown += OnMouseDown; c.PreviewMouseMove += OnMouseMove; }
        else { c.PreviewMouseLeftButtonDown -= OnMouseDown; c.PreviewMouseMove -= OnMouseMove; }
    }

    private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ItemsControl c) return;
        if (c.AllowDrop = (bool)e.NewValue) { c.DragOver += OnDragOver; c.Drop += OnDrop; }
        else { c.DragOver -= OnDragOver; c.Drop -= OnDrop; }
    }

    private static void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        _dragItem = ItemUnder((ItemsControl)sender, e.OriginalSource);
        _dragStart = e.GetPosition((IInputElement)sender);
    }

    private static void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (_dragItem == null || e.LeftButton != MouseButtonState.Pressed) return;
        var delta = e.GetPosition((IInputElement)sender) - _dragStart;
        if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance
            && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance) return;
        var item = _dragItem;
        _dragItem = null;
        System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(Format, item), DragDropEffects.Move);
    }

    private static void OnDragOver(object sender, DragEventArgs e) => Handle((ItemsControl)sender, e, false);
    private static void OnDrop(object sender, DragEventArgs e) => Handle((ItemsControl)sender, e, true);

    private static void Handle(ItemsControl c, DragEventArgs e, bool drop)
    {
        var target = ItemUnder(c, e.OriginalSource);
        // InsertIndex is the index of the item under the pointer, or the end, with no before/after
        // split by pointer position as the library makes, so a drop lands before the hovered item:
        // in [A,B,C], dropping A on C gives [B,A,C].
        var info = new DropInfo(e.Data.GetDataPresent(Format) ? e.Data.GetData(Format) : null,
            c.ItemsSource is ICollectionView view ? view.SourceCollection : c.ItemsSource,
            target == null ? c.Items.Count : c.Items.IndexOf(target));
        var handler = GetDropHandler(c) ?? DefaultDropHandler;
        if (drop) handler.Drop(info); else handler.DragOver(info);
        e.Effects = info.Effects;
        e.Handled = true;
    }

    private static object ItemUnder(ItemsControl c, object source)
    {
        if (source is not DependencyObject d || c.ContainerFromElement(d) is not { } container) return null;
        var item = c.ItemContainerGenerator.ItemFromContainer(container);
        return item != DependencyProperty.UnsetValue ? item : (container as FrameworkElement)?.DataContext;
    }
}
