/*
 * Defines a templated header control that carries a title, a description and a flag for showing
 * the description, all as dependency properties for a control template to bind to; the class
 * itself has no drawing logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace LANVANIXViewer.Controls
{
    public class PageHeader : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(PageHeader), new PropertyMetadata(null));

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(PageHeader), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so a header shows its description unless a page turns it off; Title
        /// and Description default to null.
        /// </summary>
        public static readonly DependencyProperty ShowDescriptionProperty = DependencyProperty.Register(nameof(ShowDescription), typeof(bool), typeof(PageHeader), new PropertyMetadata(true));
       
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public bool ShowDescription
        {
            get { return (bool)GetValue(ShowDescriptionProperty); }
            set { SetValue(ShowDescriptionProperty, value); }
        }
    }
}
