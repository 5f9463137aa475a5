/*
 * Builds the settings page's control tree in code, keeps key controls in fields for the rest of
 * the partial class, and binds text, progress, errors and the presentation list to the binding
 * context's properties.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System.Collections.Generic;
using System.ComponentModel;


namespace Presentation_App
{
    public partial class SettingsPage : ContentPage, INotifyPropertyChanged
    {
        private SettingsPage TheSettingsPage;
        private StackLayout TitleLayout;
        private Button CloseAppButton;
        private BoxView TitleSeperatorLayout;
        private StackLayout ButtonLayout;
        private StackLayout ProgressBarLayout;
        private Grid ProgressInfo;
        private Label ProgressMainText;
        private ProgressBar ProgressMainBar;
        private Label ProgressSubText;
        private ProgressBar ProgressSubBar;
        private ScrollView PresentationListLayout;
        private StackLayout ErrorLabel;
        private Label VersionInfo;
        private Button DeletePresentations;
        private Grid UrlLayout;
        private Entry InfoUrl;
        private Grid LoadingOverlay;

        /// <summary>
        /// Reads the application-wide resource dictionary, so Application.Current must exist before
        /// the page is built.
        /// </summary>
        private static object FindStaticResource(string key)
        {
            return Application.Current!.Resources[key];
        }

        /// <summary>
        /// LoadingOverlay is added to the AbsoluteLayout after contentGrid so that, once made
        /// visible, it draws over the whole page.
        /// </summary>
        private void InitializeComponent()
        {
            TheSettingsPage = this;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            var contentLayout = new AbsoluteLayout
            {
                Style = (Style)FindStaticResource("AbsoluteLayoutContentLayout"),
                IgnoreSafeArea = true
            };

            var contentGrid = new Grid
            {
                Style = (Style)FindStaticResource("GridContentLayout"),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // Header: title, close button, update info and progress
            var headerLayout = new StackLayout
            {
                Padding = new Thickness(40, 40, 40, 0)
            };
            Grid.SetRow(headerLayout, 0);

            var titleGrid = new Grid
            {
                RowDefinitions = { new RowDefinition() },
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
            };

            TitleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(TitleLayout, 0);
            Grid.SetRow(TitleLayout, 0);
            TitleLayout.Children.Add(new Label
            {
                Text = "Presentations",
                StyleClass = new List<string> { "MainTitle1" }
            });
            TitleLayout.Children.Add(new Label
            {
                Text = "Overview",
                StyleClass = new List<string> { "MainTitle2" }
            });
            titleGrid.Children.Add(TitleLayout);

            var closeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0)
            };
            Grid.SetColumn(closeLayout, 1);

            CloseAppButton = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                Text = "Close App",
                Margin = new Thickness(0),
                StyleClass = new List<string> { "SmallGreyButton" }
            };
            CloseAppButton.Clicked += CloseApplication;
            closeLayout.Children.Add(CloseAppButton);
            titleGrid.Children.Add(closeLayout);
            headerLayout.Children.Add(titleGrid);

            TitleSeperatorLayout = new BoxView
            {
                StyleClass = new List<string> { "Separator" },
                Margin = new Thickness(0, 10, 0, 0)
            };
            headerLayout.Children.Add(TitleSeperatorLayout);

            ButtonLayout = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 10),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };

            var updateLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            updateLayout.Children.Add(new Label
            {
                Text = "Last Update Check:",
                StyleClass = new List<string> { "UpdateCheck" },
                Padding = new Thickness(0, 0, 10, 0)
            });
            var lastUpdateLabel = new Label
            {
                StyleClass = new List<string> { "UpdateCheck" }
            };
            lastUpdateLabel.SetBinding(Label.TextProperty, new Binding("LastUpdate"));
            updateLayout.Children.Add(lastUpdateLabel);
            ButtonLayout.Children.Add(updateLayout);

            ButtonLayout.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0)
            });
            headerLayout.Children.Add(ButtonLayout);

            ProgressBarLayout = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 10)
            };
            ProgressBarLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ProgressBarVisible", converter: (IValueConverter)FindStaticResource("VisibleConverter")));

            ProgressInfo = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition { Height = new GridLength(20) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            ProgressMainText = new Label
            {
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid.SetColumn(ProgressMainText, 0);
            ProgressMainText.SetBinding(Label.TextProperty, new Binding("MainText"));
            ProgressInfo.Children.Add(ProgressMainText);

            ProgressMainBar = new ProgressBar
            {
                HeightRequest = 5,
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid.SetColumn(ProgressMainBar, 0);
            Grid.SetRow(ProgressMainBar, 1);
            ProgressMainBar.SetBinding(ProgressBar.ProgressProperty, new Binding("MainProgressValue"));
            ProgressInfo.Children.Add(ProgressMainBar);

            ProgressSubText = new Label
            {
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid.SetColumn(ProgressSubText, 1);
            ProgressSubText.SetBinding(Label.TextProperty, new Binding("SubText"));
            ProgressInfo.Children.Add(ProgressSubText);

            ProgressSubBar = new ProgressBar
            {
                HeightRequest = 5,
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid.SetColumn(ProgressSubBar, 1);
            Grid.SetRow(ProgressSubBar, 1);
            ProgressSubBar.SetBinding(ProgressBar.ProgressProperty, new Binding("SubProgressValue"));
            ProgressInfo.Children.Add(ProgressSubBar);

            ProgressBarLayout.Children.Add(ProgressInfo);
            headerLayout.Children.Add(ProgressBarLayout);
            contentGrid.Children.Add(headerLayout);

            // Scroll area: errors, presentation list, version and API URL
            PresentationListLayout = new ScrollView
            {
                Style = (Style)FindStaticResource("ScrollViewGridContentLayoutScrollArea")
            };
            Grid.SetRow(PresentationListLayout, 1);

            var scrollContent = new StackLayout();

            ErrorLabel = new StackLayout
            {
                Padding = new Thickness(20),
                Orientation = StackOrientation.Horizontal
            };
            ErrorLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShowError", converter: (IValueConverter)FindStaticResource("VisibleConverter")));
            ErrorLabel.Children.Add(new Label
            {
                StyleClass = new List<string> { "Error" },
                Text = "Download Error: "
            });
            var errorText = new Label
            {
                StyleClass = new List<string> { "Error" }
            };
            errorText.SetBinding(Label.TextProperty, new Binding("Error"));
            ErrorLabel.Children.Add(errorText);
            scrollContent.Children.Add(ErrorLabel);

            var presentationList = new StackLayout();
            presentationList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Presentations"));
            BindableLayout.SetItemTemplate(presentationList, new DataTemplate(CreatePresentationItem));
            scrollContent.Children.Add(presentationList);

            var versionGrid = new Grid
            {
                Padding = new Thickness(0, 10, 0, 24),
                RowDefinitions = { new RowDefinition() },
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
            };

            var versionLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 30
            };
            Grid.SetColumn(versionLayout, 0);

            VersionInfo = new Label
            {
                Text = "Version X",
                VerticalOptions = LayoutOptions.Center
            };
            versionLayout.Children.Add(VersionInfo);

            DeletePresentations = new Button
            {
                StyleClass = new List<string> { "RedTextButton" },
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Text = "Delete all presentations"
            };
            DeletePresentations.Clicked += DeletePresentationsClicked;
            versionLayout.Children.Add(DeletePresentations);

            versionGrid.Children.Add(versionLayout);
            scrollContent.Children.Add(versionGrid);

            UrlLayout = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                ColumnSpacing = 14,
                RowDefinitions = { new RowDefinition() },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var urlLabel = new Label
            {
                Text = "API URL:",
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16
            };
            Grid.SetColumn(urlLabel, 0);
            UrlLayout.Children.Add(urlLabel);

            InfoUrl = new Entry();
            var urlBorder = new Border
            {
                Margin = new Thickness(0, 0, 10, 0),
                Content = InfoUrl
            };
            Grid.SetColumn(urlBorder, 1);
            UrlLayout.Children.Add(urlBorder);

            var applyButton = new Button
            {
                Text = "Apply",
                Style = (Style)FindStaticResource("SmallButton")
            };
            Grid.SetColumn(applyButton, 2);
            applyButton.Clicked += APIUrlClicked;
            UrlLayout.Children.Add(applyButton);

            var resetButton = new Button
            {
                Text = "Reset",
                Style = (Style)FindStaticResource("SmallButton")
            };
            Grid.SetColumn(resetButton, 3);
            resetButton.Clicked += ResetAPIUrlClicked;
            UrlLayout.Children.Add(resetButton);

            var browseButton = new Button
            {
                Text = "Browse",
                Style = (Style)FindStaticResource("SmallButton"),
                IsVisible = DeviceInfo.Platform != DevicePlatform.iOS
            };
            Grid.SetColumn(browseButton, 4);
            browseButton.Clicked += BrowseJSONFileClicked;
            UrlLayout.Children.Add(browseButton);

            scrollContent.Children.Add(UrlLayout);
            PresentationListLayout.Content = scrollContent;
            contentGrid.Children.Add(PresentationListLayout);
            contentLayout.Children.Add(contentGrid);

            // Loading overlay
            LoadingOverlay = new Grid
            {
                IsVisible = false,
                Style = (Style)FindStaticResource("GridContentLayoutLoadingOverlay")
            };
            LoadingOverlay.Children.Add(new ActivityIndicator
            {
                IsRunning = true,
                Style = (Style)FindStaticResource("ActivityIndicatorContentLayoutLoadingOverlay")
            });
            contentLayout.Children.Add(LoadingOverlay);

            Content = contentLayout;
        }
    }
}
