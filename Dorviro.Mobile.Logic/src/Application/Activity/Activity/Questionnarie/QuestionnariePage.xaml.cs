/*
 * Code-behind for a build-time-compiled XAML page whose constructor only loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionnariePage
    {
        public QuestionnariePage()
        {
            // Creates the XAML-declared elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
