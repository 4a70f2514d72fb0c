using CodingSeb.ExpressionEvaluator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorviro.Mobile.Logic.Application.Helpers
{
    public static class EvaluatorHelper
    {
        /// <summary>
        /// Returns false when any step throws; the exception message goes to the console.
        /// </summary>
        public static bool EvalExpression(string expression, Dictionary<string, object> values)
        {
            bool resolve = false;
            expression = "(Multiple answers - null IN ('multiple1', 'multiple2') AND Yes/No - null = 'test' AND (Age Verification Field - is under age <= 18 OR Age Verification Field - is under age >= 25))";
            expression = @"(Multiple NOT IN ('multiple1', 'multiple2') AND Yes/No = 'test' AND (Age <= 18 OR Age >= 25))";
            expression = @"(Multiple IN ('multiple1', 'multiple2'))";
            values = _values;
            try
            {
                ExpressionEvaluator eval = new SimpleExpressionEvaluator();

                // Mandatory to specify all used parameters in the expression in Variables property
                List<string> parameters = ExpressionDetector.GetParameters(expression);

                Dictionary<string, object> newValues = new Dictionary<string, object>();
                foreach (var item in parameters)
                {
                    // Every detected parameter gets an entry even if values lacks it; a missing
                    // key yields null. GetParameters removes duplicates, so Add cannot throw here.
                    newValues.Add(item, values.Where(x => x.Key.Equals(item)).FirstOrDefault().Value);
                }

                eval.Variables = newValues;

                var expressionModified = expression;

                #region Condicional IN
                // The simple evaluator has no IN operator. Each parenthesised IN condition is
                // first reduced to the text "true" or "false" and substituted back into the
                // expression.
                if (expressionModified.Contains(ExpressionDetector.ANY))
                {
                    ExpressionEvaluator eval2 = new ComplexExpressionEvaluator();

                    eval2.Variables = newValues;

                    List<string> complexConditions = ExpressionDetector.ExtractComplexConditions(expressionModified, "IN");

                    foreach (var item in complexConditions)
                    {
                        string res = eval2.Evaluate<string>(item);
                        // Replace changes every identical occurrence of the condition text, so
                        // repeated copies are evaluated once.
                        expressionModified = expressionModified.Replace(item, res.ToLower());
                    }

                }
                
                #endregion

                // By now only AND, OR, NOT, =, <> and literals should remain.
                resolve = eval.Evaluate<bool>(expressionModified);

                string.Format("{0} \n=> {1}", expression, resolve);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return resolve;
        }

        private static Dictionary<string, object> _values = new Dictionary<string, object>
            {
                { "Age Verification Field - is under age", 18 },
                { "Brand Current Product 1 Field - null", "test" },
                { "Criteria Slider Field - null", "test" },
                { "Proposed Product Field", "test" },
                { "Drop down - null", "Drop1" },
                { "Multiple answers - Multiple answers ", "option1" },
                { "Multiple answers - null", "multiple2" },
                { "Yes/No - null", "test" },
                { "Multiple", "multiple2" },
            };
    }
}
