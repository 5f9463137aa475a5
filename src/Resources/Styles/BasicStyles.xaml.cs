/*
 * Code-built resource dictionary that registers four opaque colours under string keys for XAML
 * resource lookup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Presentation_App.Resources.Styles
{
    public class BasicStyles: ResourceDictionary
    {
        public BasicStyles()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {

            Color DarkColor = Color.FromRgba(25, 25, 25, 255);
            Color BrightColor = Color.FromRgba(25, 242, 200, 255);
            Color WarnColor = Color.FromRgba(195, 0, 135, 255);
            Color IsActiveColor = Color.FromRgba(137, 186, 23, 255);



            Add("DarkColor", DarkColor);
            Add("BrightColor", BrightColor);
            Add("WarnColor", WarnColor);
            Add("IsActiveColor", IsActiveColor);
        }
    }
}
