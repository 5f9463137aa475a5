/*
 * Builds, in code, the row template for the presentation list on the settings page. Each row holds
 * two stacked rows bound to a PresentationSelectorViewModel: a settings row for presentations that
 * have files, and a download row. Data triggers pick which of the two is shown. Styles and
 * converters are looked up by key, first in the page's resources and then in the application's.
 * Trigger creation goes through one helper, which fixes the value each trigger matches.
 */
using Microsoft.Maui.Storage; 
using Presentation_App.Business;
using System.ComponentModel;
using System;
using Presentation_App.ViewModel;

namespace Presentation_App;

public partial class SettingsPage : ContentPage, INotifyPropertyChanged
{
    #region Presentation Item Template

    /// <summary>
    /// Each read creates a new DataTemplate. The list calls CreatePresentationItem once for every
    /// row it realizes, so no controls are shared between rows.
    /// </summary>
    public DataTemplate PresentationItemTemplate => new(CreatePresentationItem);

    private View CreatePresentationItem()
    {
        // If the key is not found, or the resource is not a converter, this is null. The bindings
        // below then pass their values through unconverted.
        IValueConverter? visibleConverter = GetResource("VisibleConverter") as IValueConverter;
        StackLayout presentationItem = new();

        // Settings row of a presentation
        StackLayout settingsItem = new() { Style = GetResource("StackLayoutSettingsPresentationItem") as Style };
        settingsItem.SetBinding(View.MarginProperty, "Margin");
        // Gives the main presentation's row a grey background. A DataTrigger restores the earlier
        // value when its condition stops matching, so the grey follows the radio selection.
        settingsItem.Triggers.Add(CreateDataTrigger(typeof(StackLayout), new Binding("IsMainPresentation"), VisualElement.BackgroundColorProperty, Color.FromArgb("#E0E0E0")));
        // Hides this row while the download row is shown. Together with loadItem's trigger, this
        // keeps the two rows from being visible at the same time.
        settingsItem.Triggers.Add(CreateDataTrigger(typeof(StackLayout), new Binding("ShowLoadButton", converter: visibleConverter), VisualElement.IsVisibleProperty, false));

        Grid settingsGrid = new() { Style = GetResource("GridSettings") as Style };

        Button openButton = new() { Text = "Open", Style = GetResource("SmallButton") as Style, Margin = new Thickness(0), HorizontalOptions = LayoutOptions.Fill };
        openButton.SetBinding(VisualElement.IsVisibleProperty, "HasFiles");
        openButton.Clicked += OpenClicked;
        Grid.SetColumn(openButton, 0);
        settingsGrid.Add(openButton);

        Label nameLabel = new() { StyleClass = ["PresentationName"], HorizontalOptions = LayoutOptions.Fill };
        nameLabel.SetBinding(Label.TextProperty, "Name");
        // The name turns dark only when ShowOpenButton matches, so rows without files keep the
        // style's colour.
        nameLabel.Triggers.Add(CreateDataTrigger(typeof(Label), new Binding("ShowOpenButton"), Label.TextColorProperty, Color.FromArgb("#191919")));
        Grid.SetColumn(nameLabel, 1);
        settingsGrid.Add(nameLabel);

        Grid radioButtonGrid = new() { Style = GetResource("GridRadioButton") as Style };
        // ShowRadioButton raises no change event, so the grid's visibility is read only when the
        // row's binding context is set.
        radioButtonGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowRadioButton");
        Grid.SetColumn(radioButtonGrid, 2);

        RadioButton radioButtonDefault = new() { StyleId = "RadioButtonDefault", Style = GetResource("RadioButtonGridGridRadio") as Style, GroupName = "MainPresentation" };
        radioButtonDefault.SetBinding(RadioButton.IsCheckedProperty, new Binding("IsMainPresentation", BindingMode.TwoWay));
        Grid.SetColumn(radioButtonDefault, 0);
        radioButtonGrid.Add(radioButtonDefault);

        Label defaultLabel = new() { Text = "Default", Style = GetResource("LabelGridRadioButtonText") as Style };
        // The binding source is the radio button itself, not the row's view model. The label
        // therefore colours as soon as the button is checked, before any model update.
        defaultLabel.Triggers.Add(CreateDataTrigger(typeof(Label), new Binding("IsChecked", source: radioButtonDefault), Label.TextColorProperty, Color.FromArgb("#2d4275")));
        TapGestureRecognizer defaultTap = new();
        defaultTap.Tapped += RadioButtonDefault_Tapped;
        // Binds the recognizer's own BindingContext to the row's context.
        // RadioButtonDefault_Tapped can then reach the row's view model through the sender.
        defaultTap.SetBinding(BindableObject.BindingContextProperty, ".");
        defaultLabel.GestureRecognizers.Add(defaultTap);
        Grid.SetColumn(defaultLabel, 1);
        radioButtonGrid.Add(defaultLabel);
        settingsGrid.Add(radioButtonGrid);

        Grid checkboxGrid = new() { Style = GetResource("GridCheckbox") as Style };
        checkboxGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCheckbox", converter: visibleConverter));
        Grid.SetColumn(checkboxGrid, 3);

        CheckBox checkboxPortfolio = new() { StyleId = "CheckboxPortfolio", Style = GetResource("CheckBoxGridCheckbox") as Style };
        checkboxPortfolio.SetBinding(CheckBox.IsCheckedProperty, new Binding("ShowInProductPortfolio", BindingMode.TwoWay));
        Grid.SetColumn(checkboxPortfolio, 0);
        checkboxGrid.Add(checkboxPortfolio);

        Label portfolioLabel = new() { Text = "Portfolio", Style = GetResource("LabelGridCheckboxText") as Style };
        portfolioLabel.Triggers.Add(CreateDataTrigger(typeof(Label), new Binding("IsChecked", source: checkboxPortfolio), Label.TextColorProperty, Color.FromArgb("#2d4275")));
        TapGestureRecognizer portfolioTap = new();
        portfolioTap.Tapped += CheckboxPortfolio_Tapped;
        // Same as the default tap: the handler gets the row's view model from the recognizer.
        portfolioTap.SetBinding(BindableObject.BindingContextProperty, ".");
        portfolioLabel.GestureRecognizers.Add(portfolioTap);
        Grid.SetColumn(portfolioLabel, 1);
        checkboxGrid.Add(portfolioLabel);
        settingsGrid.Add(checkboxGrid);

        // Whether this button shows is decided once, when the row is built, from the device
        // platform, and is not bound. On iOS it is never shown.
        Button browseButton = new() { Text = "...", Margin = new Thickness(0, 0, 0, 0), Style = GetResource("SmallButton") as Style, BackgroundColor = Colors.DarkGray, IsVisible = DeviceInfo.Platform != DevicePlatform.iOS };
        browseButton.Clicked += BrowseUpdateFileClicked;
        Grid.SetColumn(browseButton, 4);
        settingsGrid.Add(browseButton);
        settingsItem.Add(settingsGrid);

        // Starts hidden; only the trigger below shows it. With the converter, a row whose
        // ShowUpdateButton is false keeps no update button.
        StackLayout updatePanel = new() { IsVisible = false, Padding = new Thickness(0, 6, 0, 0) };
        updatePanel.Triggers.Add(CreateDataTrigger(typeof(StackLayout), new Binding("ShowUpdateButton", converter: visibleConverter), VisualElement.IsVisibleProperty, true));

        Button updateButton = new() { WidthRequest = 242, HorizontalOptions = LayoutOptions.End, Style = GetResource("SmallButton") as Style };
        // The formatted text comes from TotalUpdateSize. For example, "0 kB" gives "Update (0
        // kB)".
        updateButton.SetBinding(Button.TextProperty, new Binding("TotalUpdateSize", stringFormat: "Update ({0})"));
        updateButton.Clicked += UpdateClicked;
        updatePanel.Add(updateButton);
        settingsItem.Add(updatePanel);
        presentationItem.Add(settingsItem);

        // Row of a presentation that still has to be downloaded
        StackLayout loadItem = new() { Style = GetResource("StackLayoutSettingsPresentationItem") as Style, IsVisible = false };
        loadItem.SetBinding(View.MarginProperty, "Margin");
        // The reverse of the settings row's trigger: this row starts hidden and appears only while
        // ShowLoadButton matches.
        loadItem.Triggers.Add(CreateDataTrigger(typeof(StackLayout), new Binding("ShowLoadButton", converter: visibleConverter), VisualElement.IsVisibleProperty, true));

        Grid loadGrid = new() { Style = GetResource("GridSettings") as Style };

        Label loadNameLabel = new() { StyleClass = ["PresentationName"], HorizontalOptions = LayoutOptions.Fill };
        loadNameLabel.SetBinding(Label.TextProperty, "Name");
        Grid.SetColumn(loadNameLabel, 1);
        loadGrid.Add(loadNameLabel);

        // Shares UpdateClicked with the update button, so downloading and updating go through one
        // handler.
        Button downloadButton = new() { WidthRequest = 180, HorizontalOptions = LayoutOptions.End, Style = GetResource("SmallDarkBlueButton") as Style };
        downloadButton.SetBinding(Button.TextProperty, new Binding("TotalUpdateSize", stringFormat: "Download ({0})"));
        downloadButton.Clicked += UpdateClicked;
        Grid.SetColumn(downloadButton, 2);
        // Covers columns 2 and 3, where the settings row has the radio and portfolio grids.
        Grid.SetColumnSpan(downloadButton, 2);
        loadGrid.Add(downloadButton);

        Button loadBrowseButton = new() { Text = "...", Margin = new Thickness(0, 0, 0, 0), Style = GetResource("SmallButton") as Style, BackgroundColor = Colors.DarkGray, IsVisible = DeviceInfo.Platform != DevicePlatform.iOS };
        loadBrowseButton.Clicked += BrowseUpdateFileClicked;
        Grid.SetColumn(loadBrowseButton, 4);
        loadGrid.Add(loadBrowseButton);
        loadItem.Add(loadGrid);
        presentationItem.Add(loadItem);

        return presentationItem;
    }

    private static DataTrigger CreateDataTrigger(Type targetType, BindingBase binding, BindableProperty property, object value)
    {
        // Every trigger built here matches the string "True", so each binding passed in must yield
        // a true value to fire. Callers choose only the property and the value it gets.
        DataTrigger trigger = new(targetType) { Binding = binding, Value = "True" };
        trigger.Setters.Add(new Setter { Property = property, Value = value });
        return trigger;
    }

    private object? GetResource(string key)
    {
        // Page resources win over application resources that use the same key.
        if (Resources.TryGetValue(key, out object? value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        // Callers cast with "as", so a missing key leaves Style null and the control keeps its
        // default look.
        return null;
    }

    #endregion
}
