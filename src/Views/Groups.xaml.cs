/*
 * Builds the Groups view, logging and rethrowing any XAML load failure, and lets a button inside a
 * list item select that item and open the item's context menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NLog;

namespace MightyViewer.Views;

public partial class Groups
{
    private static readonly ILogger Logger = LogManager.GetLogger("Groups");

    public Groups()
    {
        ExecuteInitializeComponent();
    }

    private void ExecuteInitializeComponent()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error initialize Groups");
            throw;
        }
    }

    private void OnButtonClick(object sender, RoutedEventArgs e)
    {
        var btn = (Button)e.OriginalSource;
        // The button's Tag must hold its ListBoxItem, or this cast throws.
        var item = (ListBoxItem)btn.Tag;
        item.IsSelected = true;
        var content = item.ContextMenu;

        if (content is null)
        {
            return;
        }

        content.PlacementTarget = item;                   
        content.IsOpen = true;
    }
}
