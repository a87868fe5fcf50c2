/*
 * Builds a window for editing one profile, titled with the profile's name through a resource
 * format string and showing a ProfileControl made for that profile.
 */
using System.Windows;
using LvConverter.Properties;

namespace LvConverter.OptionPageContent
{
    /// <summary>
    /// Interaction logic for ProfileWindow.xaml
    /// </summary>
    public partial class ProfileWindow
    {
        public ProfileWindow(OptionsProfile profile)
        {            
            Title = string.Format(Properties.Resources.IDS_Title_ProfileEditingWindow, profile.ProfileName);
            InitializeComponent();

            // Assigning Content replaces whatever InitializeComponent loaded from the XAML, so
            // this assignment must come after that call.
            Content = new ProfileControl(profile);

            DataContext = this;
        }
    }
}
