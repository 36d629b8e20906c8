/*
 * Exports a Finnish (fi-FI) resource dictionary through MEF, so culture-tagged language resources
 * can be discovered and loaded.
 */
using System.ComponentModel.Composition;
using System.Windows;

namespace GARNOTRO.Base
{
    [Export(typeof(ResourceDictionary))]
    [ExportMetadata("Culture", "fi-FI")]
    public partial class FinnishLanguage : ResourceDictionary
    {
        public FinnishLanguage()
        {
            InitializeComponent();
        }
    }
}
