/*
 * A WPF user control that shows a title, an optional subtitle and a hosted content element. XAML
 * or bindings can set the Title and SubTitle dependency properties, and those values reach the
 * named text blocks only through the value-changed handlers registered in the constructor. The CLR
 * properties of the same names write to the text blocks directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace DorsaRel.ClientUpdaters
{
    /// <summary>
    /// Interaction logic for SelectActionTemplate.xaml
    /// </summary>
    public partial class SelectActionTemplate : UserControl
    {
        public SelectActionTemplate()
        {
            InitializeComponent();
            // Registered after InitializeComponent, because the handlers write to lTitle and
            // lSubTitle, which exist only once it has run.
            DependencyPropertyDescriptor.FromProperty(TitleProperty, typeof(SelectActionTemplate))
                .AddValueChanged(this, OnTitleChanged);

            DependencyPropertyDescriptor.FromProperty(SubTitleProperty, typeof(SelectActionTemplate))
                .AddValueChanged(this, OnSubTitleChanged);
        }

        void OnTitleChanged(object sender, System.EventArgs e)
        {
            this.lTitle.Text = (string)GetValue(TitleProperty);
        }

        void OnSubTitleChanged(object sender, System.EventArgs e)
        {
            // Goes through the SubTitle setter, so an empty value collapses the subtitle instead
            // of leaving a blank line.
            this.SubTitle = (string)GetValue(SubTitleProperty);
        }

        public string Title
        {
            get { return lTitle.Text; }
            set { lTitle.Text = value; }
        }

        public string SubTitle
        {
            get { return lSubTitle.Text; }
            set
            {
                // Null or empty only collapses the block; its text is left as it was.
                if (string.IsNullOrEmpty(value))
                {
                    lSubTitle.Visibility = Visibility.Collapsed;
                    return;
                }

                lSubTitle.Text = value;
                lSubTitle.Visibility = Visibility.Visible;
            }
        }

        public FrameworkElement TemplateContent
        {
            get { return svContent.Children.Count==0 ? null : svContent.Children[0] as FrameworkElement;}
            // Appends rather than replaces. Assigning twice leaves two children, and the getter
            // still returns the first, so call ClearContent before swapping content.
            set { svContent.Children.Add(value); }
        }

        public void ClearContent()
        {
            svContent.Children.Clear();
        }

        public static DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SelectActionTemplate), new PropertyMetadata(string.Empty));
        public static DependencyProperty SubTitleProperty = DependencyProperty.Register("SubTitle", typeof(string), typeof(SelectActionTemplate), new PropertyMetadata(string.Empty));    
    }
}
