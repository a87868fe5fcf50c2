using System.Collections.Generic;
using System.Windows.Controls;
using static Converter.Database;

namespace LvConverter.OptionPageContent
{
    /// <summary>
    /// Edits the options of a profile; the bindings write straight into profile.Options.AdvancedOptions.
    /// </summary>
    public partial class ProfileControl : UserControl
    {
        public ProfileControl(OptionsProfile profile)
        {
            InitializeComponent();

            // Inside a control "Resources" is the control's resource dictionary, hence Properties.Resources.
            FileCmb.ItemsSource = new Dictionary<ExternalFilesCreationMode, string>
            {
                { ExternalFilesCreationMode.CopyWithNewName, Properties.Resources.IDC_FileCmb_New },
                { ExternalFilesCreationMode.OverWrite, Properties.Resources.IDC_FileCmb_OverWrite },
            };
            DBCmb.ItemsSource = new Dictionary<EnumCreationMode, string>
            {
                { EnumCreationMode.Fixed, Properties.Resources.IDC_DBCmb_Fixed },
                { EnumCreationMode.Unique, Properties.Resources.IDC_DBCmb_Unique },
                { EnumCreationMode.UniqueIfNew, Properties.Resources.IDC_DBCmb_UniqueIfNew },
            };

            DataContext = profile;
        }
    }
}
