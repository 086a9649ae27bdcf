/*
 * Plain holder for a detail panel's titles, texts, button label and color, visibility flags and
 * space type, with no change notification of its own.
 */
using SyreBex.Common.Enum;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Model
{
    public class CloudSpaceDetailShow
    {
        public string FirstTitle { get; set; }

        public string SecondTitle { get; set; }

        public string FirstDetail { get; set; }

        public string SecondDetail { get; set; }

        public string DetailButton { get; set; }

        public Visibility SecondIsShow { get; set; }

        public Visibility DetailVisiblity { get; set; } = Visibility.Collapsed;

        public Visibility ButtonIsShow { get; set; }

        /// <summary>
        /// Each instance parses the hex text into a new brush. SecondIsShow and ButtonIsShow have
        /// no initializer and so start Visible.
        /// </summary>
        public Brush ButtonColor { get; set; } = (Brush)new BrushConverter().ConvertFromString("#007DFF");

        public CloudSpaceType Type { get; set; }
    }
}
