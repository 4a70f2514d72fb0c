/*
 * Evaluates a boolean rule string against named values. ExpressionDetector finds the parameter
 * names, and each is given its value. Every IN or NOT IN condition is first worked out by
 * ComplexExpressionEvaluator and replaced in the text by true or false. After that,
 * SimpleExpressionEvaluator only has to handle AND, OR, NOT, = and <>.
 */
using CodingSeb.ExpressionEvaluator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorviro.Mobile.Logic.Application.Helpers
{
    public static class EvaluatorHelper
    {
        public static bool EvalExpression(string expression, Dictionary<string, object> values)
        {
            bool resolve = false;
            try
            {
                ExpressionEvaluator eval = new SimpleExpressionEvaluator();

                // Mandatory to specify all used parameters in the expression in Variables property
                List<string> parameters = ExpressionDetector.GetParameters(expression);

                Dictionary<string, object> newValues = new Dictionary<string, object>();
                // A name found in the expression but absent from values gets null, because
                // FirstOrDefault on no match gives a default KeyValuePair. GetParameters removes
                // duplicates, so Add never meets the same key twice.
                foreach (var item in parameters)
                {
                    newValues.Add(item, values.Where(x => x.Key.Equals(item)).FirstOrDefault().Value);
                }

                eval.Variables = newValues;

                var expressionModified = expression;

                #region Condicional IN
                // ANY is " IN " with spaces, so a name that merely contains the letters IN does
                // not enter this branch.
                if (expressionModified.Contains(ExpressionDetector.ANY))
                {
                    ExpressionEvaluator complexEvaluator = new ComplexExpressionEvaluator();

                    complexEvaluator.Variables = newValues;

                    List<string> complexConditions = ExpressionDetector.ExtractComplexConditions(expressionModified, "IN");

                    foreach (var item in complexConditions)
                    {
                        // A NOT IN condition is evaluated as IN and its result negated, as the
                        // complex evaluator knows no NOT.
                        bool notIn = item.Contains(" " + ExpressionDetector.NOT + ExpressionDetector.ANY);
                        string conditionResult = complexEvaluator.Evaluate<string>(notIn ? item.Replace(" " + ExpressionDetector.NOT + ExpressionDetector.ANY, ExpressionDetector.ANY) : item);
                        // Example: in "A = 1 AND (M IN ('x','y'))" the condition "M IN ('x','y')"
                        // is replaced by its result, giving "A = 1 AND (true)" or "A = 1 AND
                        // (false)". For "M NOT IN ('x','y')", the text " NOT IN " is first turned
                        // into " IN " and the result is then flipped.
                        expressionModified = expressionModified.Replace(item, notIn ? (!bool.Parse(conditionResult)).ToString().ToLower() : conditionResult.ToLower());
                    }

                }
                
                #endregion

                resolve = eval.Evaluate<bool>(expressionModified);

                string.Format("{0} \n=> {1}", expression, resolve);
            }
            catch (Exception ex)
            {
                // A failure in parsing or evaluation is only written to the console, and the
                // method returns false.
                System.Console.WriteLine(ex.Message);
            }
            return resolve;
        }
    }
}
