/*
 * Picks the product to propose in an interview and validates contact answers for this view model.
 * FindProposedProduct scores four criteria from the current survey and takes the product id for
 * the winning criterion from the switchboard matrix. It asks the interview service to resolve that
 * id against the loaded products and stock analyses. If no criterion yields a product, it uses the
 * service's final proposal instead. The result is stored on the interview service and, unless key
 * visuals are ignored, in criteriaModel. ValidateQuestions checks a named phone or email answer,
 * shows a message and returns false when the check fails, and returns true otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core.Extensions;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Shared.Models;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using Syncfusion.SfRotator.XForms;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview
{
    public partial class InterviewBaseViewModel : ThemableViewModel, IDisposable
    {
        #region Old Methods
        private async Task FindProposedProduct()
        {
            // Filled only when a survey is active; the criterion names used as keys are the ones
            // matched in the switch below.
            var criteriaDict = new Dictionary<string, int>();
            if (_interviewService.CurrentSurvey != null)
            {
                criteriaDict.Add(Criteria.Taste.ToString(), Taste);
                criteriaDict.Add(Criteria.Appeareance.ToString(), Appeareance);
                criteriaDict.Add(Criteria.Price.ToString(), Price);
                criteriaDict.Add(Criteria.BoxSize.ToString(), BoxSize);
            }

            var matrix =
                await _interviewService.GetValidSwitchBoardMatrix();

            // Stock analyses and products are loaded once here and passed to every product lookup
            // below.
            var stockAnalysises = await _databaseService.GetRepository<StockAnalysis>().GetAllAsync(10000);
            var products = await _databaseService.GetRepository<Data.Entities.Models.Product>().GetAllAsync(10000);
            // Set only when a criterion-driven lookup finds a product; while false, the fallback
            // proposal below runs.
            var proposedFactorProductId = false;

            // Aggregate keeps the left pair on ties, so the first-added criterion (Taste) becomes
            // nextCriteria when several share the top score; the tie case is handled below through
            // highCriteria. Without a survey there are no criteria: an empty pair leaves
            // highCriteria empty, so the stock-based fallback below proposes the product.
            var topCriterion =
                    criteriaDict.DefaultIfEmpty().Aggregate((l, r) => l.Value > r.Value ? l : r);

            var nextCriteria = topCriterion.Key;
            // This value is kept when a tie resolves to Appearance, and the switch replaces it
            // with the winning criterion's own score.
            var criteriaValue = _appeareance;

            // Collects every criterion sharing the top score. For example, Taste 3, Price 3,
            // Appeareance 1 and BoxSize 0 give two entries and take the tie branch.
            var highCriteria = criteriaDict.Where(c =>
                c.Value == topCriterion.Value);

            if (highCriteria != null && highCriteria.Any() && matrix != null)
            {
                var count = highCriteria.Count();

                if (count == 1)
                {
                    int? criteriaProductId = null;
                    // A criterion whose matrix product id is null leaves criteriaProductId null,
                    // so no lookup happens and the fallback proposes the product.
                    switch (nextCriteria)
                    {
                        case nameof(Criteria.Taste):
                            criteriaProductId = matrix.TasteProductId;
                            criteriaValue = _taste;
                            break;
                        case nameof(Criteria.Price):
                            criteriaProductId = matrix.PriceProductId;
                            criteriaValue = _price;
                            break;
                        case nameof(Criteria.Appeareance):
                            criteriaProductId = matrix.AppearanceProductId;
                            criteriaValue = _appeareance;
                            break;
                        case nameof(Criteria.BoxSize):
                            criteriaProductId = matrix.BoxSizeProductId;
                            criteriaValue = _boxSize;
                            break;
                    }

                    if (matrix != null &&
                        criteriaProductId.HasValue)
                    {
                        // GetProduct resolves the criterion's product id against the full product
                        // and stock lists. A null result leaves proposedFactorProductId false, so
                        // the fallback runs.
                        var proposedProduct =
                            _interviewService.GetProduct(products, matrix,
                                stockAnalysises, criteriaProductId);

                        if (proposedProduct != null)
                        {
                            // CriteriaProductId is recorded together with the product, and only
                            // when a product was found.
                            _interviewService.ProposedProduct = proposedProduct;
                            _interviewService.CriteriaProductId = criteriaProductId;
                            proposedFactorProductId = true;
                        }
                    }
                }
                else
                {
                    // Is Appearance
                    if (highCriteria.Max(m => m.Value) > 0)
                    {
                        // A tie at a positive score resolves to Appearance. A tie at zero, such as
                        // all four scores being 0, proposes nothing here and falls through to the
                        // fallback.
                        nextCriteria = Criteria.Appeareance.ToString();
                        if (matrix != null)
                            if (matrix.AppearanceProductId.HasValue)
                            {
                                var proposedProduct =
                                _interviewService.GetProduct(products,
                                    matrix, stockAnalysises,
                                    matrix.AppearanceProductId);

                                if (proposedProduct != null)
                                {
                                    _interviewService.ProposedProduct = proposedProduct;
                                    _interviewService.CriteriaProductId =
                                        matrix.AppearanceProductId;
                                    proposedFactorProductId = true;
                                }

                            }
                    }
                }
            }

            // Reached when there is no survey or no matrix, on a zero-score tie, or when the
            // criterion's product could not be resolved.
            if (!proposedFactorProductId)
            {
                _interviewService.ProposedProduct =
                    _interviewService.GetFinalProposedProduct(products, matrix, stockAnalysises);
            }

            if (!_configuration.IgnoreKeyVisual)
            {
                // A proposal without a key visual, or no proposal at all, returns early and leaves
                // criteriaModel unchanged.
                if (_interviewService.ProposedProduct?.ContentKeyVisualId == null) return;

                // nextCriteria is the top criterion, or Appearance after a positive tie. With no
                // survey it holds the null key of the default pair.
                criteriaModel = new CriteriaModel
                {
                    SwitchBoard = matrix,
                    Criteria = nextCriteria,
                    CriteriaValue = criteriaValue,
                };
            }
        }

        #endregion

        #region Question Validations
        /// <summary>
        /// Takes the view name of a question. It returns false only after showing a message for a
        /// non-empty value that fails its check, so empty answers always pass.
        /// </summary>
        private async Task<bool> ValidateQuestions(string questionName)
        {
            switch (questionName)
            {
                case "PhoneFieldView":
                    {
                        // Finds the phone question among the current page's questions; a missing
                        // page or question yields null and skips the check.
                        var question = DQQuestions.ContainsKey(CurrentPageId) ? DQQuestions[CurrentPageId].FirstOrDefault(dq => dq.CurrentPageQuestion.QuestionName.Equals(questionName)) : null;

                        // For example, with PhoneNumberMinLength 8 the answer 12345 fails and
                        // 12345678 passes.
                        if (question != null && !string.IsNullOrEmpty(question.AnswerValue) && question.AnswerValue.Length < question.PhoneNumberMinLength)
                        {
                            await _dialogService.ShowMessage($"Min phone length: {question.PhoneNumberMinLength}");
                            return false;
                        }

                        break;
                    }
                case "EmailFieldView":
                    {
                        var answerValue = string.Empty;
                        if (DQQuestions.ContainsKey(CurrentPageId) && DQQuestions[CurrentPageId].Any())
                        {
                            // A missing question gives a null answer, which passes the empty check
                            // below.
                            answerValue = DQQuestions[CurrentPageId].FirstOrDefault(dq => dq.CurrentPageQuestion.QuestionName.Equals(questionName))?.AnswerValue;
                        }

                        // The format is judged by the data-annotations EmailAddressAttribute.
                        if (!string.IsNullOrEmpty(answerValue) && !new EmailAddressAttribute().IsValid(answerValue))
                        {
                            await _dialogService.ShowMessage("Invalid email");

                            return false;
                        }

                        break;
                    }
                case "SurveyEmail":
                    {
                        // Checks the survey-wide GlobalEmail rather than a page question, using
                        // the same email check.
                        if (!string.IsNullOrEmpty(GlobalEmail) && !new EmailAddressAttribute().IsValid(GlobalEmail))
                        {
                            await _dialogService.ShowMessage("Invalid email");
                            return false;
                        }

                        break;
                    }
                case "SurveyPhoneNumber":
                    {
                        // Checks the survey-wide phone number against
                        // MinPhoneLengthSurveyPhoneNumber instead of a per-question minimum.
                        if (!string.IsNullOrEmpty(GlobalPhoneNumber) && GlobalPhoneNumber.Length < MinPhoneLengthSurveyPhoneNumber)
                        {
                            await _dialogService.ShowMessage($"Min phone length: {MinPhoneLengthSurveyPhoneNumber}");
                            return false;
                        }

                        break;
                    }
                // Any other question name needs no validation.
                default:
                    return true;
            }

            return true;
        }
        #endregion
    }
}
