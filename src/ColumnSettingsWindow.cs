/*
 * Dialog for editing two column layouts, one for the on-screen table and one for the PDF, each
 * shown in its own tab as a list of check boxes in column order. Both lists hold mutable
 * ColumnItem copies of the incoming layouts, so nothing reaches the caller until Save succeeds.
 * Save then builds new ColumnLayout objects in DisplayLayout and PdfLayout and sets DialogResult
 * to true. The move buttons act on the selected row of the active tab, and the copy buttons
 * replace one list with a copy of the other. The window closes through DialogResult, which WPF
 * allows only for a window shown with ShowDialog.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ProbeQualificationViewer;

internal sealed class ColumnSettingsWindow : Window
{
    private readonly TabControl _tabs = new();
    /// <summary>
    /// Item lists bound to the two tabs' ListBoxes; Copy and MoveSelected change them in place so
    /// the bound lists update, and SaveClicked reads them.
    /// </summary>
    private readonly ObservableCollection<ColumnItem> _displayItems;
    private readonly ObservableCollection<ColumnItem> _pdfItems;

    public ColumnSettingsWindow(ColumnLayout display, ColumnLayout pdf)
    {
        Title = AppLanguage.T("Spalten konfigurieren", "Configure columns", "Configura colonne", "Configurar columnas");
        Width = 540; Height = 620; MinWidth = 420; MinHeight = 440;
        WindowStartupLocation = WindowStartupLocation.CenterOwner; ShowInTaskbar = false;
        _displayItems = CreateItems(display);
        _pdfItems = CreateItems(pdf);

        var root = new DockPanel { Margin = new Thickness(12) };
        Content = root;
        var hint = new TextBlock
        {
            Text = AppLanguage.T("Spalten auswählen und mit den Schaltflächen sortieren:",
                "Select columns and use the buttons to change their order:",
                "Selezionare le colonne e usare i pulsanti per riordinarle:",
                "Seleccione las columnas y use los botones para ordenarlas:"),
            TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8)
        };
        DockPanel.SetDock(hint, Dock.Top); root.Children.Add(hint);

        var bottom = new StackPanel { Margin = new Thickness(0, 8, 0, 0) };
        DockPanel.SetDock(bottom, Dock.Bottom); root.Children.Add(bottom);
        var scope = new WrapPanel { Margin = new Thickness(0, 0, 0, 8) };
        // Copy replaces the whole target list, both order and check states, with the other tab's
        // current state.
        scope.Children.Add(Button(AppLanguage.T("Anzeige → PDF", "Display → PDF", "Visualizzazione → PDF", "Vista → PDF"), (_, _) => Copy(_displayItems, _pdfItems)));
        scope.Children.Add(Button(AppLanguage.T("PDF → Anzeige", "PDF → Display", "PDF → Visualizzazione", "PDF → Vista"), (_, _) => Copy(_pdfItems, _displayItems)));
        bottom.Children.Add(scope);
        var actions = new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right };
        actions.Children.Add(Button(AppLanguage.T("Nach oben", "Move up", "Sposta su", "Subir"), (_, _) => MoveSelected(-1)));
        actions.Children.Add(Button(AppLanguage.T("Nach unten", "Move down", "Sposta giù", "Bajar"), (_, _) => MoveSelected(1)));
        actions.Children.Add(Button(AppLanguage.T("Speichern", "Save", "Salva", "Guardar"), SaveClicked));
        // Setting DialogResult to false closes the window and leaves DisplayLayout and PdfLayout
        // unset.
        actions.Children.Add(Button(AppLanguage.T("Abbrechen", "Cancel", "Annulla", "Cancelar"), (_, _) => DialogResult = false));
        bottom.Children.Add(actions);

        _tabs.Items.Add(CreateTab(AppLanguage.T("Anzeige", "Display", "Visualizzazione", "Vista"), _displayItems));
        _tabs.Items.Add(CreateTab("PDF", _pdfItems));
        root.Children.Add(_tabs);
    }

    /// <summary>
    /// These stay null until SaveClicked assigns them, so read them only after the dialog returned
    /// true.
    /// </summary>
    public ColumnLayout DisplayLayout { get; private set; } = null!;
    public ColumnLayout PdfLayout { get; private set; } = null!;

    /// <summary>
    /// Creates one item per name in Order, checked when the name is in Selected; a name only in
    /// Selected gets no row.
    /// </summary>
    private static ObservableCollection<ColumnItem> CreateItems(ColumnLayout layout) =>
        new(layout.Order.Select(name => new ColumnItem(name, layout.Selected.Contains(name))));

    private TabItem CreateTab(string header, ObservableCollection<ColumnItem> items)
    {
        var list = new ListBox { ItemsSource = items, SelectionMode = SelectionMode.Single, HorizontalContentAlignment = HorizontalAlignment.Stretch };
        // Selects the ListBoxItem containing whatever was pressed, so that clicking a row's check
        // box also makes that row the selected one, which the move buttons act on.
        list.PreviewMouseLeftButtonDown += (_, e) =>
        {
            if (e.OriginalSource is DependencyObject source
                && ItemsControl.ContainerFromElement(list, source) is ListBoxItem container)
                container.IsSelected = true;
        };
        // Preselects the first row so the move buttons work without a prior click.
        if (items.Count > 0) list.SelectedIndex = 0;
        // Each row is a CheckBox whose text is Caption and whose checked state writes back to
        // IsSelected through a two-way binding.
        var template = new DataTemplate(typeof(ColumnItem));
        var factory = new FrameworkElementFactory(typeof(CheckBox));
        factory.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding("Caption"));
        factory.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsSelected") { Mode = System.Windows.Data.BindingMode.TwoWay });
        factory.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 3, 5, 3));
        template.VisualTree = factory;
        list.ItemTemplate = template;
        // Tag keeps the ListBox so Copy and MoveSelected can find a tab's list and its items.
        return new TabItem { Header = header, Content = list, Tag = list };
    }

    private static Button Button(string text, RoutedEventHandler handler)
    {
        Button button = new()
        {
            Content = text, Padding = new Thickness(8, 4, 8, 4), Margin = new Thickness(0, 0, 6, 0), MinWidth = 64
        };
        button.Click += handler;
        return button;
    }

    private void Copy(ObservableCollection<ColumnItem> source, ObservableCollection<ColumnItem> destination)
    {
        // New ColumnItem objects are created rather than shared, so ticking a box in one tab does
        // not change the item in the other list.
        destination.Clear();
        foreach (var item in source) destination.Add(new ColumnItem(item.Name, item.IsSelected));
        // Finds the ListBox whose ItemsSource is the destination collection and resets its
        // selection to the first row, or to none when the list is empty.
        if (_tabs.Items.OfType<TabItem>().Select(tab => tab.Tag as ListBox).FirstOrDefault(candidate => candidate?.ItemsSource == destination) is ListBox list)
            list.SelectedIndex = destination.Count > 0 ? 0 : -1;
    }

    private void MoveSelected(int delta)
    {
        // Does nothing unless the active tab has a selected row.
        if (_tabs.SelectedItem is not TabItem { Tag: ListBox { SelectedItem: ColumnItem item } list }) return;
        var items = (ObservableCollection<ColumnItem>)list.ItemsSource;
        var index = items.IndexOf(item);
        var target = index + delta;
        // Moving the first row up or the last row down is ignored: index 0 with delta -1 gives
        // target -1.
        if (target < 0 || target >= items.Count) return;
        items.Move(index, target);
        // Reselects the moved item so repeated clicks keep moving the same column.
        list.SelectedItem = item;
    }

    private void SaveClicked(object sender, RoutedEventArgs e)
    {
        // Each layout needs at least one checked column; otherwise a warning is shown and the
        // dialog stays open.
        if (!_displayItems.Any(item => item.IsSelected) || !_pdfItems.Any(item => item.IsSelected))
        {
            MessageBox.Show(this, AppLanguage.T("Bitte für Anzeige und PDF jeweils mindestens eine Spalte auswählen.",
                "Select at least one column each for display and PDF.",
                "Selezionare almeno una colonna per la visualizzazione e una per il PDF.",
                "Seleccione al menos una columna para la vista y otra para el PDF."), Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        // Order keeps every column, checked or not, so unchecked columns keep their place when the
        // layout is loaded again.
        DisplayLayout = new ColumnLayout(_displayItems.Select(item => item.Name), _displayItems.Where(item => item.IsSelected).Select(item => item.Name));
        PdfLayout = new ColumnLayout(_pdfItems.Select(item => item.Name), _pdfItems.Where(item => item.IsSelected).Select(item => item.Name));
        // Setting DialogResult to true closes the dialog and tells the caller to read both
        // layouts.
        DialogResult = true;
    }

    /// <summary>
    /// Mutable row model for one column; Caption is looked up from Name each time it is read.
    /// </summary>
    private sealed class ColumnItem(string name, bool isSelected)
    {
        public string Name { get; } = name;
        public string Caption => ColumnLayout.Caption(Name);
        public bool IsSelected { get; set; } = isSelected;
    }
}
