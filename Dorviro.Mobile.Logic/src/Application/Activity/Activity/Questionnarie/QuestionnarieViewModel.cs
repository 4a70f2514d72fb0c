using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Data.Entities.Models.Base;
using Dorviro.Mobile.Logic.Services;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Dorviro.Mobile.Storage.Core.Repositories;
using Dorviro.Mobile.Storage.Core.Services;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Core;
using Splat;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie
{
    /// <summary>
    /// Estructura de clases que nos permite mostrar el ContentPage de un cuestionario
    /// </summary>
    [ScreenKey("DynamicQuestionarie")]
    public class QuestionnarieViewModel : ThemableViewModel, IDisposable
    {
        private readonly InterviewService _interviewService;
        private readonly IDialogService _dialogService;
        protected readonly IDatabaseService _databaseService;
        private bool TabMode;
        private ObservableCollection<QuestionnarieSectionViewModel> _sections;
        private QuestionnarieSectionViewModel _section1;
        /// <summary>
        /// Evita lanzar superficialmente el initialize, hay una lógica de inicializacion
        /// personalizada para el tema de los cuestionarios
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Evita lanzar la inicialización del cuestionario de forma superficial
        /// </summary>
        private bool _questionnaireInitialized;
        /// <summary>
        /// indica si la encuesta guardada en el modelo target es ya 
        /// guardada en base de datos o no
        /// </summary>
        private bool _questionnaireSaveded;
        /// <summary>
        /// Objeto de encuesta, referencia de la vista actual
        /// </summary>
        private IEnumerable<DynamicQuestionary> _questionnaries;
        /// <summary>
        /// Todas las preguntas
        /// </summary>
        private IEnumerable<Question> _questionsRepository;
        /// <summary>
        /// Todos los valores
        /// </summary>
        private IEnumerable<QuestionsValues> _questionValuesRepository;
        /// <summary>
        /// Todas las respuestas
        /// </summary>
        private IEnumerable<QuestionAnswer> _questionAnswer;

        /// <summary>
        /// Obtenemos un comando que llamar cuando queremos guardar directamente la información de respuestas de la encuesta
        /// </summary>
        public ICommand SaveCommand => new AsyncRelayCommand(ManualSave, () => true, this);

        /// <summary>
        /// Colección de secciones que tiene un cuestionario en caso de un diseño multisesión en base de datos
        /// </summary>
        public ObservableCollection<QuestionnarieSectionViewModel> Sections { get => _sections; set { _sections = value; OnPropertyChanged("Sections"); } }

        /// <summary>
        /// Sección por defecto en caso de no listar todas las secciones, para hacerlo más sencillo en WPF
        /// </summary>
        public QuestionnarieSectionViewModel Section1 { get => _section1; set { _section1 = value; OnPropertyChanged("Section1"); } }
        /// <summary>
        /// Diccionario que contiene todas las preguntas que tiene asociado un cuestionario, donde la clave representa la pantalla
        /// donde se renderizará, o bien una forma en que mostrar secciones del mismo formulario.
        /// De momento el uso será para una única pregunta con un único listado.
        /// </summary>
        public Dictionary<int, ObservableCollection<QuestionViewModel>> Questions { get; set; } = new Dictionary<int, ObservableCollection<QuestionViewModel>>();

        /// <summary>
        /// Control del id de respuesta a ficticio para poderlas guardar en base de datos
        /// </summary>
        private int answerId = -1;
        /// <summary>
        /// ClassicVariable almacena la marca horario en que la encuesta fué forzada a estado
        /// inicial/recarga completa de UI del cuestionario
        /// </summary>
        private DateTimeOffset timeQuestionnaireInitialization = DateTimeOffset.Now;

        //------------------------------------------------------------------------

        /// <summary>
        /// Construimos la vista del cuestionario inyectando los servicios que deseamos:
        /// - InterviewService
        /// - IDialogService
        /// - IDatabaseService
        /// </summary>
        /// <param name="interviewService"></param>
        /// <param name="dialogService"></param>
        /// <param name="databaseService"></param>
        public QuestionnarieViewModel(InterviewService interviewService, IDialogService dialogService, IDatabaseService databaseService)
        {
            _interviewService = interviewService;
            _dialogService = dialogService;
            _databaseService = databaseService;
            // Only this constructor turns on TabMode, and OnNavigatedAsync builds the
            // questionnaire only when it is set. An instance made by the parameterless constructor
            // never loads questions.
            TabMode = true;
        }

        /// <summary>
        /// Constructor por defecto para las primeras cargas de la aplicación, que buscará los servicios a través
        /// de un locator.
        /// </summary>
        public QuestionnarieViewModel()
        {
            _interviewService = Splat.Locator.Current.GetService<InterviewService>();
            _dialogService = Splat.Locator.Current.GetService<IDialogService>();
            _databaseService = Splat.Locator.Current.GetService<IDatabaseService>();
        }

        /// <summary>
        /// Inicialización propia del ViewModel
        /// </summary>
        /// <returns></returns>
        public override async Task InitializeAsync()
        {
            // The guard keeps the OnNewSurvey handler from being attached more than once per
            // instance.
            if (_initialized == true) return;

            // Starting a new survey clears the fields on screen, but the built sections are kept.
            _interviewService.OnNewSurvey += (p) => { ClearUI(); };

            T = DependencyResolver.Current.Get<Dorviro.Mobile.Core.Services.Common.ITranslationService>();
            // The translation set is chosen by this class's ScreenKey attribute.
            await this.T.Initialize(GetType().GetTypeInfo().GetCustomAttribute<ScreenKeyAttribute>().ScreenKey);
            InterviewButtonText = T["btnNextStep"];

            _initialized = true;
        }

        /// <summary>
        /// En caso de acciones propias en la navegación hacia el modelo de vista podemos controlarlas
        /// aquí. 
        /// En este caso lo utilizamos para inicializar la información del formulario de forma dinámica
        /// independientemente del estado en que se encuentre.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override async Task OnNavigatedAsync(object parameter)
        {
            // The last page index is TotalPages - 1, so only that page shows the finish caption;
            // every other page shows the next-step caption.
            if (this.CurrentPageId == this.TotalPages - 1)
                InterviewButtonText = T["btnFinish"];
            else
                InterviewButtonText = T["btnNextStep"];

            if (this.TabMode == true)
            {
                // The questionnaire is rebuilt on first navigation, and again whenever the current
                // survey's activity time is later than the last build. This way a survey started
                // after the last load gets fresh sections.
                if (_questionnaireInitialized == false || timeQuestionnaireInitialization < (_interviewService.CurrentSurvey.RealDateTimeActivity))
                {
                    await InitializeQuestionarie();
                    _questionnaireInitialized = true;
                    // The stamp is taken after the build, so ConvertToCustomQuestions compares
                    // against the previous build time while it runs.
                    timeQuestionnaireInitialization = DateTimeOffset.Now;
                }
            }
        }

        /// <summary>
        /// Acción propia al momento de avanzar de pantalla en el formulario, utilizado para guardar la información
        /// que introduce el usuario actual
        /// </summary>
        /// <returns></returns>
        public override Task OnContinueAsync()
        {
            // The save runs synchronously before the completed task is returned.
            this.OnSaveAsync();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Acción propia al cerrar el formulario, en este caso al completar la encuesta.
        /// </summary>
        /// <returns></returns>
        public override async Task OnFinishAsync()
        {
            // Saving and closing happen only when validation passes. A failed validation leaves
            // the survey open after showing the error dialog.
            if (await ValidateAsync() == true)
            {
                OnSaveAsync();
                await _interviewService.CloseSurvey(false);
            }
        }

        /// <summary>
        /// Validaciones a realizar en el formulario dinámico
        /// </summary>
        /// <returns></returns>
        public override async Task<bool> ValidateAsync()
        {
            var error = false;
            var errorMessage = new StringBuilder();
            IEnumerable<QuestionViewModel> emailFields = null;

            errorMessage.AppendLine(T["lblError"]);

            // This needs an entry in Questions for the current page id. Without one, the
            // dictionary indexer throws.
            emailFields = Questions[this.CurrentPageId].Where(c => c.QuestionType.Equals("E-mail", StringComparison.OrdinalIgnoreCase));
            if (emailFields.Any())
            {
                for (int i = 0; i < emailFields.Count(); i++)
                {
                    // An empty e-mail answer is accepted, and only a non-empty value has to be a
                    // valid address.
                    if (!string.IsNullOrEmpty(emailFields.ElementAt(i).AnswerValue) && !new EmailAddressAttribute().IsValid(emailFields.ElementAt(i).AnswerValue))
                    {
                        error = true;
                        // Each invalid field adds its question text under the error heading, so
                        // one dialog lists all of them.
                        errorMessage.AppendLine(emailFields.ElementAt(i).QuestionValue);
                    }
                }
            }

            if (error == true)
            {
                await _dialogService.ShowMessage(errorMessage.ToString(), T["lblError"], null, null, null, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Método de inicialización del cuestionario
        /// </summary>
        /// <returns></returns>
        private async Task InitializeQuestionarie()
        {
            //Inicialización del cuestionario
            try
            {
                // Without an activity type, a survey or a questionnaire id, the method returns
                // without showing any dialog.
                if (_interviewService.CurrentActivityType == null || _interviewService.CurrentSurvey == null || _interviewService.CurrentActivityType.DynamicQuestionaryId == null) return;
                var QuestionnaireRepository = _databaseService.GetRepository<DynamicQuestionary>();
                var QuestionsRepository = _databaseService.GetRepository<Question>();
                var QuestionValuesRepository = _databaseService.GetRepository<QuestionsValues>();
                var AnswerValuesRepository = _databaseService.GetRepository<QuestionAnswer>();

                var dynamicQuestionarieId = _interviewService.CurrentActivityType.DynamicQuestionaryId.Value;
                // Each query reads at most 10000 rows from offset 0. Questions, values and answers
                // are loaded for every questionnaire and filtered in memory.
                _questionnaries = await QuestionnaireRepository.GetAllAsync(10000, 0, c => c.Id == dynamicQuestionarieId);
                _questionsRepository = await QuestionsRepository.GetAllAsync(10000, 0);
                _questionValuesRepository = await QuestionValuesRepository.GetAllAsync(10000, 0);
                _questionAnswer = await AnswerValuesRepository.GetAllAsync(10000, 0);

                //Valida si existen cuestionarios relacionados
                if (_questionnaries != null && _questionnaries.Any())
                {
                    //Obtenemos el cuestionario para diseño multisesión
                    var questionary = _questionnaries.FirstOrDefault();
                    //Dejamos de utilizar el resto de cuestionarios y liberamos memoria
                    _questionnaries = null;
                    //Obtenemos todas las preguntas sobre las que construir el formulario
                    var questions = _questionsRepository.Where(c => c.DynamicQuestionaryId == questionary.Id);

                    //Identificamos el número de secciones que tiene el cuestionario
                    var screendCount = questions.Select(q => q.ScreenNo).Max();

                    //Obtenemos la información de los valores 
                    if (questions != null && questions.Any())
                    {
                        // Only values rows that belong to this questionnaire's questions are kept.
                        var valuesRepository = _questionValuesRepository.Where(c => questions.Select(d => d.Id).Contains(c.QuestionId));
                        //Obtenemos la información de las respuestas
                        var answerRepository = _questionAnswer.Where(c => questions.Select(d => d.Id).Contains(c.QuestionId ?? -1));

                        if (valuesRepository != null && valuesRepository.Any())
                        {
                            Sections = new ObservableCollection<QuestionnarieSectionViewModel>();

                            // Sections are added from screen 1 up, so Section1 holds screen 1.
                            for (int i = 1; i <= screendCount; i++)
                            {
                                Sections.Add(new QuestionnarieSectionViewModel()
                                {
                                    PageNumber = i.ToString(),
                                    T = this.T,
                                    Questions = ConvertToCustomQuestions(questionary, questions, valuesRepository, i, null)
                                });
                            }

                            //Secciones
                            Section1 = Sections.ElementAt(0);

                            valuesRepository = null;
                        }
                        else
                            throw new Exception("Data Error: Questions with no info related");

                        questions = null;
                    }
                    else
                        throw new Exception("Data Error: No questions in the form");
                }
                else
                    throw new Exception("Logic Error: No related questionnaries, if does not contain related questionnaries you should not be able to come here");

            }
            catch (Exception ex)
            {
                // Any failure while building, including the data errors thrown above, ends in the
                // same generic error dialog, and the sections stay as they were.
                await this._dialogService.ShowMessage(T["lblError"], T["lblError"], null, null, null, null);
            }
        }

        /// <summary>
        /// Convertimod los objetos genéricos en objetos gestionables para la UI
        /// </summary>
        /// <param name="questions"></param>
        /// <param name="screen"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public ObservableCollection<QuestionViewModel> ConvertToCustomQuestions(DynamicQuestionary questionary, IEnumerable<Question> questions, IEnumerable<QuestionsValues> questionsValues, int screen, int? idQuestion = null)
        {
            try
            {
                var result = new List<QuestionViewModel>();
                IEnumerable<Question> qList;
                if (idQuestion != null)
                {
                    // When a question id is given, the screen number is ignored and the
                    // IsResponseResult filter is not applied. This is how linked follow-up
                    // questions are found.
                    qList = questions.Where(q => q.Id == idQuestion);
                }
                else
                {
                    // Questions marked as response results are left out of the screen lists. They
                    // are reached only through ResponseQuestion1 or ResponseQuestion2 on another
                    // question.
                    qList = questions.Where(q => q.ScreenNo == screen && !q.IsResponseResult.GetValueOrDefault()).OrderBy(c => c.QuestionOrder);
                }
                for (int i = 0; i < qList.Count(); i++)
                {
                    var oneQuestion = qList.ElementAt(i);
                    //Obtenemos la pregunta del cuestionario
                    QuestionAnswer questionAnswer = null;
                    //Buscamos la pregunta en base de datos con todos sus valores para construir la pregunta
                    var questionValues = questionsValues.FirstOrDefault(c => c.QuestionId == oneQuestion.Id);

                    //Comprobamos existencia de respuestas ya que pueden existir pero no ser para este cuestionario
                    if (_interviewService.CurrentSurvey != null && _interviewService.CurrentSurvey.QuestionsAnswers != null && _interviewService.CurrentSurvey.QuestionsAnswers.Any()
                        && _interviewService.CurrentSurvey.RealDateTimeActivity <= timeQuestionnaireInitialization && _questionnaireSaveded == false)
                    {
                        questionAnswer = _interviewService.CurrentSurvey.QuestionsAnswers.FirstOrDefault(c => c.QuestionId == oneQuestion.Id);
                    }

                    if (questionValues != null)
                    {
                        // A blank entry is put at the front so the dropdown has an empty first
                        // choice. For example, "A,B" becomes " ,A,B" and splits into " ", "A" and
                        // "B". This changes the Options of the loaded QuestionsValues object
                        // itself.
                        questionValues.Options = " ," + questionValues.Options;
                        var qAdd = new QuestionViewModel(Theme)
                        {
                            Id = oneQuestion.Id,
                            QuestionType = oneQuestion.QuestionTypeName,
                            ScreenNumber = oneQuestion.ScreenNo,
                            QuestionOrder = oneQuestion.QuestionOrder,
                            QuestionValue = questionValues.QuestionValue ?? string.Empty,
                            OptionOne = questionValues.Answer1,
                            OptionTwo = questionValues.Answer2,
                            IsResponseResult = oneQuestion.IsResponseResult,
                            ListDropDown = (questionValues.Options) != null ? questionValues.Options.Split(',').ToList() : new List<string>(),
                            AnswerValue = (questionAnswer != null && !string.IsNullOrEmpty(questionAnswer.AnswerValue)) ? questionAnswer.AnswerValue : string.Empty
                        };

                        if (questionValues.ResponseQuestion1 != null)
                        {
                            // The -1 screen is only a placeholder, because the id decides the
                            // match. A missing linked question leaves the property null.
                            qAdd.ResponseQuestion1 = ConvertToCustomQuestions(questionary, questions, questionsValues, -1, questionValues.ResponseQuestion1)?.FirstOrDefault();
                        }
                        if (questionValues.ResponseQuestion2 != null)
                        {
                            qAdd.ResponseQuestion2 = ConvertToCustomQuestions(questionary, questions, questionsValues, -1, questionValues.ResponseQuestion2)?.FirstOrDefault();
                        }

                        result.Add(qAdd);
                    }

                }

                //Desactivamos la encuesta guardada ya que se ha trabajado con ella
                this._questionnaireSaveded = false;

                return new ObservableCollection<QuestionViewModel>(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Realiza un guardado forzado de la encuesta, independiente de si se llega al final de ella o no
        /// </summary>
        /// <returns></returns>
        private async Task ManualSave()
        {
            try
            {
                var error = false;
                var errorMessage = new StringBuilder();
                IEnumerable<QuestionViewModel> emailFields = null;

                errorMessage.AppendLine(T["lblError"]);

                // Manual save checks the e-mail fields of every section, while ValidateAsync
                // checks only the current page's entries in Questions.
                emailFields = Sections.SelectMany(o => o.Questions).Where(c => c.QuestionType.Equals("E-mail", StringComparison.OrdinalIgnoreCase));
                if (emailFields.Any())
                {
                    for (int i = 0; i < emailFields.Count(); i++)
                    {
                        if (!string.IsNullOrEmpty(emailFields.ElementAt(i).AnswerValue) && !new EmailAddressAttribute().IsValid(emailFields.ElementAt(i).AnswerValue))
                        {
                            error = true;
                            errorMessage.AppendLine(emailFields.ElementAt(i).QuestionValue);
                        }
                    }
                }

                if (error == true)
                {
                    await _dialogService.ShowMessage(errorMessage.ToString(), T["lblError"], null, null, null, null);
                    return;
                }

                //We only save the in memory answer
                var questionsAnswersRepository = this._databaseService.GetRepository<QuestionAnswer>();
                var answersInDb = await questionsAnswersRepository.GetAllAsync(10000, 0);
                //Si existen más respuestas por id tomamos el mínimo y lo recalculamos para clave única
                if (answersInDb.Any())
                {
                    // Temporary answer ids are negative and unique. The counter starts one below
                    // the smallest id in the database, and the pre-decrement moves it down once
                    // more. For example, if the smallest id is -5, the counter becomes -6 and the
                    // first new answer gets -7.
                    answerId = answersInDb.Min(o => o.Id) - 1;
                }
                //We convert the items of the view, with their follow-up questions, to answers
                var answersToSave = Sections.SelectMany(o => o.Questions)
                    .SelectMany(c => new[] { c, c.ResponseQuestion1, c.ResponseQuestion2 }).Where(c => c != null).Select(c => new QuestionAnswer
                {
                    Id = --answerId,
                    QuestionId = c.Id,
                    AnswerValue = c.AnswerValue,
                    SurveyId = this._interviewService.CurrentSurvey.Id
                }).ToList();

                //Now we delete the answers that might exist previously
                var surveyAnswersInDb = answersInDb.Where(o => o.SurveyId == this._interviewService.CurrentSurvey.Id).ToList();
                if (surveyAnswersInDb.Any())
                {
                    // The survey's stored answers are removed from the database before the list
                    // is replaced, also those the in-memory list no longer holds, so the survey
                    // does not keep two sets of answers for the same questions.
                    foreach (var questionAnswer in surveyAnswersInDb)
                    {
                        await questionsAnswersRepository.RemoveAsync(questionAnswer);
                    };
                }

                //Now we set them the questions in the current survey
                this._interviewService.CurrentSurvey.QuestionsAnswers = answersToSave;

                //We save the answers
                foreach (var answer in answersToSave)
                {
                    // Answers are saved one at a time. If one save fails, the ones already written
                    // stay and the generic error dialog is shown.
                    await questionsAnswersRepository.SaveAsync(answer);
                }

                var message = T["lblSaved"];
                // If the translation is missing or comes back as the key itself, a fixed English
                // text is shown instead.
                if (string.IsNullOrEmpty(message) || message.Equals("lblSaved"))
                    message = "Questionarie saved";
                await _dialogService.ShowMessage(message, "", "Ok", null, null, null);
            }
            catch (Exception ex)
            {
                await _dialogService.ShowMessage(T["lblError"], T["lblError"], null, null, null, null);
            }
        }

        /// <summary>
        /// Realiza el guardado de los datos de forma automática, y los añade en la propiedad oportuna
        /// de la encuesta en curso, així como los almacena en memoria para poder mostrarlos una vez refrescada la UI
        /// </summary>
        public void OnSaveAsync()
        {
            // Answers, with those of the follow-up questions, are built from the Questions
            // dictionary, not from Sections, and only kept in memory on the current survey.
            // Nothing is written to the database here.
            var questionAnswers = new List<QuestionAnswer>();
            foreach (var q in Questions.Values)
            {
                questionAnswers.AddRange(q.SelectMany(c => new[] { c, c.ResponseQuestion1, c.ResponseQuestion2 }).Where(c => c != null).Select(c => new QuestionAnswer
                {
                    Id = --answerId,
                    QuestionId = c.Id,
                    AnswerValue = c.AnswerValue,
                    SurveyId = this._interviewService.CurrentSurvey.Id
                }).ToList());
            }

            // The whole answer list is replaced, so answers for questions not in Questions are
            // dropped.
            _interviewService.CurrentSurvey.QuestionsAnswers = questionAnswers;
        }

        /// <summary>
        /// Limpiamos la información en las interfaces de formulario
        /// </summary>
        private void ClearUI()
        {
            foreach (var pageQuestions in Questions.Values)
            {
                foreach (var item in pageQuestions)
                {
                    switch (item.QuestionType)
                    {
                        // Selection-type fields are reset to null, meaning nothing is selected.
                        case "ConditionalFieldView":
                        case "DropdownFieldView":
                        case "MultipleAnswersFieldView":
                        case "YesNoFieldView":
                            item.AnswerValue = null;
                            break;
                        default:
                            // All other fields, such as text or e-mail, are reset to an empty
                            // string.
                            item.AnswerValue = string.Empty;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Lógica de desuscripción de recursos en la clase
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
