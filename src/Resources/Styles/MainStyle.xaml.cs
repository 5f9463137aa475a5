/*
 * Builds this resource dictionary's styles in code rather than XAML markup. Font sizes vary by
 * platform, and most colors are dynamic resource references, so they follow later changes to those
 * keys. Some styles look up earlier entries, so the order in which they are added matters.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace Presentation_App.Resources.Styles
{
	public partial class MainStyle : ResourceDictionary
	{
		private const string MediumFont = "HelveticaNeueLTPro-Md";
		private const string LightFont = "HelveticaNeueLTPro-Lt";

		public MainStyle()
		{
			InitializeComponent();
		}

		private static bool IsIOS => DeviceInfo.Platform == DevicePlatform.iOS;

		private static Setter Set(BindableProperty property, object value)
		{
			return new Setter { Property = property, Value = value };
		}

		private static DynamicResource Dynamic(string key)
		{
			return new DynamicResource(key);
		}

		/// <summary>
		/// Values are listed only for UWP and iOS.
		/// </summary>
		private static OnPlatform<double> FontSizes(string windows, string iOS)
		{
			return new OnPlatform<double>
			{
				Platforms =
				{
					new On { Platform = new List<string> { "UWP" }, Value = windows },
					new On { Platform = new List<string> { "iOS" }, Value = iOS },
				}
			};
		}

		/// <summary>
		/// Checks this dictionary first, then application resources, and throws if neither has the
		/// key. "MainTitle" must therefore be added before the styles based on it.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new XamlParseException($"StaticResource not found for key {key}");
		}

		private void InitializeComponent()
		{
			var label = new Style(typeof(Label))
			{
				Setters =
				{
					Set(Label.FontFamilyProperty, MediumFont),
					Set(Label.FontSizeProperty, FontSizes("14", "12")),
					Set(Label.TextColorProperty, Dynamic("DarkColor")),
				}
			};
			Add(label);

			var mainTitle = new Style(typeof(Label))
			{
				Class = "MainTitle",
				Setters =
				{
					Set(Label.LineBreakModeProperty, LineBreakMode.TailTruncation),
					Set(Label.FontFamilyProperty, MediumFont),
					Set(Label.FontSizeProperty, FontSizes("30", "25")),
				}
			};
			Add("MainTitle", mainTitle);

			var mainTitle1 = new Style(typeof(Label)) { Class = "MainTitle1" };
			mainTitle1.BasedOn = (Style)FindStaticResource("MainTitle");
			mainTitle1.Setters.Add(Set(Label.PaddingProperty, new Thickness(0, 0, 7, 0)));
			mainTitle1.Setters.Add(Set(Label.TextColorProperty, Dynamic("DarkColor")));
			Add(mainTitle1);

			var mainTitle2 = new Style(typeof(Label)) { Class = "MainTitle2" };
			mainTitle2.BasedOn = (Style)FindStaticResource("MainTitle");
			mainTitle2.Setters.Add(Set(Label.TextColorProperty, Dynamic("BrightColor")));
			Add(mainTitle2);

			var span = new Style(typeof(Span))
			{
				Setters =
				{
					Set(Span.FontFamilyProperty, MediumFont),
					Set(Span.FontSizeProperty, FontSizes("25", "18")),
					Set(Span.TextColorProperty, Color.FromArgb("#2d4275")),
				}
			};
			Add(span);

			var graySpan = new Style(typeof(Span))
			{
				Class = "Gray",
				Setters =
				{
					Set(Span.FontFamilyProperty, LightFont),
					Set(Span.FontSizeProperty, FontSizes("18", "12")),
					Set(Span.TextColorProperty, Color.FromArgb("#6f6f6f")),
				}
			};
			Add("Gray", graySpan);

			var versionPointer = new Style(typeof(Label))
			{
				Class = "VersionPointer",
				Setters =
				{
					Set(Label.FontSizeProperty, FontSizes("40", "20")),
				}
			};
			Add(versionPointer);

			var error = new Style(typeof(Label))
			{
				Class = "Error",
				Setters =
				{
					Set(Label.TextColorProperty, Dynamic("WarnColor")),
				}
			};
			Add(error);

			var nonBoldLabel = new Style(typeof(Label))
			{
				Class = "NonBoldLabel",
				Setters =
				{
					Set(Label.FontFamilyProperty, LightFont),
					Set(Label.FontSizeProperty, FontSizes("25", "18")),
				}
			};
			Add("NonBoldLabel", nonBoldLabel);

			var updateCheck = new Style(typeof(Label))
			{
				Class = "UpdateCheck",
				Setters =
				{
					Set(Label.LineBreakModeProperty, LineBreakMode.TailTruncation),
					Set(Label.TextColorProperty, Color.FromArgb("#6f6f6f")),
					Set(Label.VerticalTextAlignmentProperty, TextAlignment.Center),
					Set(Label.FontFamilyProperty, LightFont),
					Set(Label.FontSizeProperty, FontSizes("14", "10")),
				}
			};
			Add(updateCheck);

			var separator = new Style(typeof(BoxView))
			{
				Class = "Separator",
				Setters =
				{
					Set(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand),
					Set(VisualElement.HeightRequestProperty, 2d),
					Set(BoxView.ColorProperty, Color.FromArgb("#f1f1f1")),
					Set(View.MarginProperty, new Thickness(5, 0, 5, 0)),
				}
			};
			Add(separator);

			var entry = new Style(typeof(Entry))
			{
				Setters =
				{
					Set(VisualElement.MinimumHeightRequestProperty, 0d),
					Set(VisualElement.MinimumWidthRequestProperty, 0d),
					Set(Entry.FontFamilyProperty, MediumFont),
					Set(Entry.FontSizeProperty, 16d),
					Set(Entry.TextColorProperty, Colors.Black),
				}
			};
			Add(entry);

			var button = new Style(typeof(Button))
			{
				Setters =
				{
					Set(VisualElement.MinimumWidthRequestProperty, 0d),
					Set(VisualElement.MinimumHeightRequestProperty, 0d),
					Set(View.HorizontalOptionsProperty, LayoutOptions.Start),
					Set(View.MarginProperty, new Thickness(0, 0, 0, 0)),
					Set(Button.PaddingProperty, new Thickness(10, 10, 10, 10)),
					Set(Button.FontFamilyProperty, MediumFont),
					Set(Button.FontAttributesProperty, FontAttributes.None),
					Set(Button.FontSizeProperty, FontSizes("25", "18")),
					Set(Button.TextColorProperty, Colors.White),
					Set(VisualElement.BackgroundColorProperty, Dynamic("BrightColor")),
					Set(Button.BorderColorProperty, Dynamic("BrightColor")),
					Set(Button.BorderWidthProperty, 0d),
					Set(Button.CornerRadiusProperty, 0),
					Set(Button.LineBreakModeProperty, LineBreakMode.WordWrap),
				}
			};
			Add(button);

			var smallGreenButton = new Style(typeof(Button))
			{
				Class = "SmallGreenButton",
				Setters =
				{
					Set(VisualElement.BackgroundColorProperty, Dynamic("IsActiveColor")),
					Set(Button.PaddingProperty, new Thickness(20, 2, 20, 2)),
					Set(View.MarginProperty, new Thickness(0)),
					Set(VisualElement.HeightRequestProperty, 30d),
					Set(Button.FontSizeProperty, FontSizes("14", "12")),
				}
			};
			Add(smallGreenButton);

			var smallRedButton = new Style(typeof(Button))
			{
				Class = "SmallRedButton",
				Setters =
				{
					Set(VisualElement.BackgroundColorProperty, Dynamic("WarnColor")),
					Set(Button.PaddingProperty, new Thickness(20, 2, 20, 2)),
					Set(View.MarginProperty, new Thickness(0)),
					Set(VisualElement.HeightRequestProperty, 30d),
					Set(Button.FontSizeProperty, FontSizes("14", "12")),
				}
			};
			Add(smallRedButton);

			var redTextButton = new Style(typeof(Button))
			{
				Class = "RedTextButton",
				Setters =
				{
					Set(VisualElement.BackgroundColorProperty, Colors.Transparent),
					Set(Button.TextColorProperty, Color.FromArgb("#c30087")),
					Set(View.MarginProperty, new Thickness(0)),
					Set(Button.FontSizeProperty, FontSizes("14", "12")),
				}
			};
			Add(redTextButton);

			var smallGreyButton = new Style(typeof(Button))
			{
				Class = "SmallGreyButton",
				Setters =
				{
					Set(Button.PaddingProperty, new Thickness(20, 2, 20, 2)),
					Set(View.MarginProperty, new Thickness(0)),
					Set(VisualElement.BackgroundColorProperty, Color.FromArgb("#797979")),
					Set(VisualElement.HeightRequestProperty, 30d),
					Set(Button.FontSizeProperty, FontSizes("14", "12")),
				}
			};
			Add(smallGreyButton);

			var smallButton = new Style(typeof(Button))
			{
				Setters =
				{
					Set(Button.PaddingProperty, new Thickness(20, 2, 20, 2)),
					Set(View.MarginProperty, new Thickness(0)),
					Set(VisualElement.HeightRequestProperty, 30d),
					Set(Button.TextColorProperty, Color.FromArgb("#191919")),
					Set(Button.FontSizeProperty, FontSizes("14", "12")),
				}
			};
			Add("SmallButton", smallButton);

			var smallDarkBlueButton = new Style(typeof(Button))
			{
				Setters =
				{
					Set(Button.PaddingProperty, new Thickness(20, 2, 20, 2)),
					Set(View.MarginProperty, new Thickness(0)),
					Set(VisualElement.BackgroundColorProperty, Dynamic("DarkColor")),
					Set(VisualElement.HeightRequestProperty, 30d),
					Set(Button.FontSizeProperty, FontSizes("14", "12")),
				}
			};
			Add("SmallDarkBlueButton", smallDarkBlueButton);

			var inactiveBox = new Style(typeof(Microsoft.Maui.Controls.Shapes.Rectangle))
			{
				Class = "InactiveBox",
				Setters =
				{
					Set(VisualElement.BackgroundProperty, new SolidColorBrush(Color.FromArgb("#FFFFFF"))),
					Set(VisualElement.OpacityProperty, 0.7),
				}
			};
			Add(inactiveBox);

			var presentationName = new Style(typeof(Label))
			{
				Class = "PresentationName",
				Setters =
				{
					Set(VisualElement.MinimumHeightRequestProperty, 30d),
					Set(Label.PaddingProperty, IsIOS ? new Thickness(0, 9, 0, 0) : new Thickness(0, 5, 0, 0)),
					Set(Label.LineBreakModeProperty, LineBreakMode.TailTruncation),
					Set(Label.FontAttributesProperty, FontAttributes.None),
					Set(Label.FontSizeProperty, 16d),
					Set(View.VerticalOptionsProperty, LayoutOptions.Center),
					Set(Label.TextColorProperty, Color.FromArgb("#797979")),
				}
			};
			Add(presentationName);

			var presentationLabel = new Style(typeof(Label))
			{
				Class = "PresentationLabel",
				Setters =
				{
					Set(Label.LineBreakModeProperty, LineBreakMode.TailTruncation),
					Set(Label.FontAttributesProperty, FontAttributes.None),
					Set(Label.FontSizeProperty, 14d),
					Set(View.VerticalOptionsProperty, LayoutOptions.Center),
				}
			};
			Add(presentationLabel);

			var progressBar = new Style(typeof(ProgressBar))
			{
				Setters =
				{
					Set(ProgressBar.ProgressColorProperty, Dynamic("BrightColor")),
				}
			};
			Add(progressBar);

			var absoluteLayoutContentLayout = new Style(typeof(AbsoluteLayout))
			{
				Setters =
				{
					Set(View.HorizontalOptionsProperty, LayoutOptions.Fill),
					Set(View.VerticalOptionsProperty, LayoutOptions.Fill),
					Set(View.MarginProperty, new Thickness(0, 0, 0, 0)),
					Set(Layout.PaddingProperty, new Thickness(0, 0, 0, 0)),
				}
			};
			Add("AbsoluteLayoutContentLayout", absoluteLayoutContentLayout);

			var gridContentLayout = new Style(typeof(Grid))
			{
				Setters =
				{
					Set(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All),
					Set(AbsoluteLayout.LayoutBoundsProperty, new Rect(0, 0, 1, 1)),
					Set(View.HorizontalOptionsProperty, LayoutOptions.Fill),
					Set(View.VerticalOptionsProperty, LayoutOptions.Fill),
					Set(View.MarginProperty, new Thickness(0, 0, 0, 0)),
					Set(Layout.PaddingProperty, new Thickness(0, 0, 0, 0)),
					Set(VisualElement.BackgroundColorProperty, Color.FromArgb("#ffffff")),
				}
			};
			Add("GridContentLayout", gridContentLayout);

			var scrollArea = new Style(typeof(ScrollView))
			{
				Setters =
				{
					Set(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All),
					Set(AbsoluteLayout.LayoutBoundsProperty, new Rect(0, 0, 1, 1)),
					Set(View.MarginProperty, new Thickness(0, 0, 0, 0)),
					Set(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new Thickness(40, 20, 40, 30)),
					Set(ScrollView.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Always),
				}
			};
			Add("ScrollViewGridContentLayoutScrollArea", scrollArea);

			var loadingOverlay = new Style(typeof(Grid))
			{
				Setters =
				{
					Set(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All),
					Set(AbsoluteLayout.LayoutBoundsProperty, new Rect(0, 0, 1, 1)),
					Set(VisualElement.BackgroundColorProperty, Dynamic("ColorBlackMediumTransparent")),
				}
			};
			Add("GridContentLayoutLoadingOverlay", loadingOverlay);

			var loadingIndicator = new Style(typeof(ActivityIndicator))
			{
				Setters =
				{
					Set(View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand),
					Set(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand),
					Set(ActivityIndicator.ColorProperty, Dynamic("White")),
				}
			};
			Add("ActivityIndicatorContentLayoutLoadingOverlay", loadingIndicator);

			var webViewSettingsStack = new Style(typeof(StackLayout))
			{
				Setters =
				{
					Set(StackLayout.OrientationProperty, StackOrientation.Horizontal),
					Set(View.HorizontalOptionsProperty, LayoutOptions.End),
					Set(View.VerticalOptionsProperty, LayoutOptions.Start),
					Set(VisualElement.WidthRequestProperty, 200d),
					Set(VisualElement.HeightRequestProperty, 55d),
					Set(View.MarginProperty, IsIOS ? new Thickness(0, 5, 120, 0) : new Thickness(0, 30, 190, 0)),
				}
			};
			Add("StackLayoutWebViewSettingsButton", webViewSettingsStack);

			var webViewSettingsButton = new Style(typeof(Button))
			{
				Setters =
				{
					Set(View.HorizontalOptionsProperty, LayoutOptions.Fill),
					Set(View.VerticalOptionsProperty, LayoutOptions.Fill),
					Set(VisualElement.WidthRequestProperty, 70d),
					Set(VisualElement.HeightRequestProperty, 70d),
					Set(VisualElement.BackgroundColorProperty, Colors.Transparent),
					Set(VisualElement.OpacityProperty, 0.1),
				}
			};
			Add("ButtonWebViewSettingsButton", webViewSettingsButton);

			var settingsPresentationItem = new Style(typeof(StackLayout))
			{
				Setters =
				{
					Set(Layout.PaddingProperty, new Thickness(10, 6, 10, 6)),
					Set(VisualElement.BackgroundColorProperty, Color.FromArgb("#F0F0F0")),
				}
			};
			Add("StackLayoutSettingsPresentationItem", settingsPresentationItem);

			var gridSettings = new Style(typeof(Grid))
			{
				Setters =
				{
					Set(Grid.ColumnSpacingProperty, 10d),
					Set(Grid.RowSpacingProperty, 0d),
					Set(Grid.RowDefinitionsProperty, new RowDefinitionCollection
					{
						new RowDefinition(GridLength.Auto),
					}),
					Set(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection
					{
						new ColumnDefinition(new GridLength(80)),
						new ColumnDefinition(GridLength.Star),
						new ColumnDefinition(new GridLength(100)),
						new ColumnDefinition(new GridLength(110)),
						new ColumnDefinition(GridLength.Auto),
					}),
				}
			};
			Add("GridSettings", gridSettings);

			var gridRadioButton = new Style(typeof(Grid))
			{
				Setters =
				{
					Set(View.VerticalOptionsProperty, LayoutOptions.Center),
					Set(View.MarginProperty, new Thickness(0)),
					Set(Layout.PaddingProperty, new Thickness(0)),
					Set(Grid.ColumnSpacingProperty, 0d),
					Set(Grid.RowSpacingProperty, 0d),
					Set(Grid.RowDefinitionsProperty, new RowDefinitionCollection
					{
						new RowDefinition(new GridLength(30)),
					}),
					Set(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection
					{
						new ColumnDefinition(new GridLength(IsIOS ? 36 : 30)),
						new ColumnDefinition(GridLength.Star),
					}),
				}
			};
			Add("GridRadioButton", gridRadioButton);

			var gridRadio = new Style(typeof(RadioButton))
			{
				Setters =
				{
					Set(View.VerticalOptionsProperty, LayoutOptions.Start),
					Set(View.HorizontalOptionsProperty, LayoutOptions.Start),
					Set(View.MarginProperty, IsIOS ? new Thickness(0, -1, 0, 0) : new Thickness(0, 5, 0, 0)),
					Set(RadioButton.TextColorProperty, Dynamic("DarkColor")),
					Set(VisualElement.BackgroundColorProperty, Colors.Transparent),
				}
			};
			Add("RadioButtonGridGridRadio", gridRadio);

			var radioButtonText = new Style(typeof(Label))
			{
				Setters =
				{
					Set(View.VerticalOptionsProperty, LayoutOptions.Center),
					Set(View.MarginProperty, new Thickness(0, 0, 0, 0)),
					Set(Label.PaddingProperty, IsIOS ? new Thickness(0, 4, 0, 0) : new Thickness(0, 0, 0, 0)),
					Set(Label.FontSizeProperty, 14d),
					Set(Label.TextColorProperty, FindStaticResource("Gray300")),
				}
			};
			Add("LabelGridRadioButtonText", radioButtonText);

			var gridCheckbox = new Style(typeof(Grid))
			{
				Setters =
				{
					Set(View.VerticalOptionsProperty, LayoutOptions.Center),
					Set(View.MarginProperty, new Thickness(0)),
					Set(Layout.PaddingProperty, new Thickness(0)),
					Set(Grid.ColumnSpacingProperty, 0d),
					Set(Grid.RowSpacingProperty, 0d),
					Set(Grid.RowDefinitionsProperty, new RowDefinitionCollection
					{
						new RowDefinition(new GridLength(30)),
					}),
					Set(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection
					{
						new ColumnDefinition(new GridLength(IsIOS ? 38 : 32)),
						new ColumnDefinition(GridLength.Star),
					}),
				}
			};
			Add("GridCheckbox", gridCheckbox);

			var checkBox = new Style(typeof(CheckBox))
			{
				Setters =
				{
					Set(View.VerticalOptionsProperty, LayoutOptions.Start),
					Set(View.HorizontalOptionsProperty, LayoutOptions.Start),
					Set(View.MarginProperty, IsIOS ? new Thickness(0, -7, 0, 0) : new Thickness(0, 1, 0, 0)),
					Set(CheckBox.ColorProperty, Dynamic("DarkColor")),
					Set(VisualElement.BackgroundColorProperty, Colors.Transparent),
				}
			};
			Add("CheckBoxGridCheckbox", checkBox);

			var checkboxText = new Style(typeof(Label))
			{
				Setters =
				{
					Set(View.VerticalOptionsProperty, LayoutOptions.Center),
					Set(View.MarginProperty, new Thickness(0, 0, 0, 0)),
					Set(Label.PaddingProperty, IsIOS ? new Thickness(0, 2, 0, 0) : new Thickness(0, 0, 0, 0)),
					Set(Label.FontSizeProperty, 14d),
					Set(Label.TextColorProperty, FindStaticResource("Gray300")),
				}
			};
			Add("LabelGridCheckboxText", checkboxText);
		}
	}
}
