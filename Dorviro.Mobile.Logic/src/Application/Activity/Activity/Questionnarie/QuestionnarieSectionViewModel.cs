/*
 * Holds one questionnaire section's questions for binding, along with a page number, a translation
 * service and a theme that the constructor fetches from the dependency resolver.
 */
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Logic.Services;
using System.Collections.ObjectModel;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie
{
    public class QuestionnarieSectionViewModel : BindableViewModel
    {
        private ObservableCollection<QuestionViewModel> _questions;

        public ITranslationService T { get; set; }
        public string PageNumber { get; set; }

        public ThemeService Theme { get; set; }

        public ObservableCollection<QuestionViewModel> Questions
        {
            get { return _questions; }
            set
            {
                _questions = value;
                // Only replacing the whole collection is announced here; adding or removing items
                // raises the collection's own events.
                OnPropertyChanged(nameof(Questions));
            }
        }

        public QuestionnarieSectionViewModel()
        {
            // ThemeService must already be registered before any section is created.
            Theme = Core.DependencyResolver.Current.Get<ThemeService>();
        }
    }
}
