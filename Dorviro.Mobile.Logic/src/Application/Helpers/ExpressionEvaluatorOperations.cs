/*
 * Extends CodingSeb's ExpressionEvaluator for rule strings. SimpleExpressionEvaluator reads AND,
 * OR, NOT, = and <> as operators. ComplexExpressionEvaluator adds an IN operator and a parsing
 * hook: once IN has been read, the hook compares the left value with a parenthesised list and
 * replaces the whole stack with "true" or "false". ExpressionDetector prepares input for both,
 * finding the parameter names that must be set in Variables and cutting IN conditions out of a
 * larger expression.
 */
using CodingSeb.ExpressionEvaluator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorviro.Mobile.Logic.Application.Helpers
{
    #region ExpressionOperator extended
    public class XExpressionOperator : ExpressionOperator
    {
        /// <summary>
        /// A new instance gives an operator object distinct from the built-in ones, and
        /// EvaluateInOperator looks for it on the stack as a marker.
        /// </summary>
        public static readonly ExpressionOperator In = new XExpressionOperator();
    }
    #endregion

    #region Simple Evaluator
    public class SimpleExpressionEvaluator : ExpressionEvaluator
    {
        protected override void Init()
        {
            operatorsDictionary.Add("AND", ExpressionOperator.ConditionalAnd);
            operatorsDictionary.Add("OR", ExpressionOperator.ConditionalOr);
            operatorsDictionary.Add("NOT", ExpressionOperator.LogicalNegation);
            operatorsDictionary.Add("=", ExpressionOperator.Equal);
            operatorsDictionary.Add("<>", ExpressionOperator.NotEqual);
        }
    }
    #endregion

    #region ComplexEvaluator
    public class ComplexExpressionEvaluator : ExpressionEvaluator
    {
        protected override void Init()
        {
            operatorsDictionary.Add("IN", XExpressionOperator.In);
            // The parsing method acts only after the IN marker has been pushed; otherwise it
            // returns false and normal parsing goes on.
            ParsingMethods.Add(new ParsingMethodDelegate(EvaluateInOperator));
        }


        #region Evaluate IN Operator
        private bool EvaluateInOperator(string expression, Stack<object> stack, ref int i)
        {
            if (stack.Contains(XExpressionOperator.In))
            {
                // The IN marker is taken as the top item. What lies below it is the left operand,
                // which ProcessStack reduces to one value and which is then cast to string, so a
                // non-string left value throws.
                stack.Pop();
                string leftExp = (string)ProcessStack(stack);

                // query is the text after position i, and it must start with "(" for the list to
                // be read.
                string query = expression.Substring(i + 1);
                int index = 0;
                if (query.Substring(index, 1).Equals("("))
                {
                    index++;
                    var expressions = GetExpressionsBetweenParenthesesOrOtherImbricableBrackets(query, ref index, true, ",", "(", ")");
                    var rights = new List<string>();
                    foreach (var item in expressions)
                    {
                        // Quotes of both kinds are removed and spaces trimmed, so 'a' and "a" both
                        // match a left value of a. The match is exact and case-sensitive.
                        rights.Add(item.Replace("\"", string.Empty).Replace("'", string.Empty).Trim());
                    }

                    var result = rights.Contains(leftExp);
                    

                    // The stack is replaced by the lowercase result, and i moves to the end of the
                    // text, so nothing after the list is read.
                    stack.Clear();
                    stack.Push(result.ToString().ToLower());
                    i = expression.Length;
                    return true;
                }
            }

            return false;
        }
        #endregion


    }
    #endregion

    #region Expression detector helper
    public static class ExpressionDetector
    {
        #region Operator constants
        /// <summary>
        /// ANY includes the surrounding spaces; code that needs the bare word uses ANY.Trim().
        /// </summary>
        public const string ANY = " IN ";
        public const string NOT = "NOT";
        #endregion

        #region Constants
        private static List<string> operatorCondicional = new List<string> { "&&", "||", "AND", "OR" };
        private static List<string> operatorComparasion = new List<string> { "=", "<>", ">", "<", ">=", "<=", "IN", "NOT IN" };
        private static List<string> operatorLogicalNegation = new List<string> { "NOT" };
        private static List<string> operatorAny = new List<string> { "IN", "NOT IN" };
        private static string[] separatorSplit = new string[] { "(", ")", "&", "|", " " };
        #endregion

        /// <summary>
        /// Holds the last result of GetParameters and is shared by every caller, since the class is
        /// static.
        /// </summary>
        private static List<string> parameters;

        public static List<string> GetParameters(string expression)
        { 
            // Splitting on parentheses, &, | and spaces turns "A = 1 AND (B <> 2)" into A, =, 1,
            // AND, B, <>, 2.
            parameters = SelectParameters(expression.Split(separatorSplit, StringSplitOptions.RemoveEmptyEntries));
            parameters = DeleteDuplicate(parameters);
            return parameters;
        }

        /// <summary>
        /// Collects the words before each comparison operator, starting after the most recent AND,
        /// OR, &amp;&amp; or ||.
        /// </summary>
        private static List<string> SelectParameters(string[] array)
        {
            List<string> variableList = new List<string>();
            int initial = -1;

            for (int j = 0; j < array.Length; j++)
            {
                if (operatorComparasion.Contains(array[j]))
                {
                    int start = 0;
                    int final = 0;
                    int length = 0;
                    // initial moves one step per comparison. For A, =, 1, AND, B, <>, 2: "=" at
                    // position 1 gives start 0 and the name A. AND at 3 sets initial to 3. "<>" at
                    // 5 then gives start 4 and the name B.
                    initial++;
                    // For "M NOT IN", NOT is left out, so only M is taken. The entry "NOT IN"
                    // never matches a single token once the text is split on spaces.
                    if (j > 0 && NOT.Equals(array[j - 1]) && ANY.Trim().Equals(array[j]))
                    {
                        start = initial;
                        final = (j - 1);
                        length = final - start;
                    }
                    else
                    {
                        start = initial;
                        final = j;
                        length = final - start;
                    }

                    string[] subArray = SubArray(array, start, final, length);

                    string result = string.Join(" ", subArray);

                    variableList.Add(result);
                }
                else if (operatorCondicional.Contains(array[j]))
                {
                    initial = j;
                }
            }
            
            return variableList;
        }

        /// <summary>
        /// For each match of op, returns the text from just after the nearest "(" before it up to
        /// and including the nearest ")" after it. Example: "(Multiple IN ('multiple1',
        /// 'multiple2'))" gives "Multiple IN ('multiple1', 'multiple2')". op is used as a regular
        /// expression pattern and matched as a whole word only.
        /// </summary>
        public static List<string> ExtractComplexConditions(string expression, string op)
        {
            List<string> conditions = new List<string> { };
            int start = 0;
            int previous = 0;
            int count = 0;
            MatchCollection matches = Regex.Matches(expression, @"\b" + op + @"\b");
            for (int i = 0; i < matches.Count; i++)
            {
                start = matches[i].Index;
                // The search for "(" starts two characters before the match, skipping the space
                // before the operator. If no "(" is found, previous keeps its value from the last
                // match, or 0.
                int j = start - 2;

                //  Buscar ( anterior
                while (j >= 0)
                {
                    if (expression.Substring(j, 1).Equals("("))
                    {
                        previous = j + 1;
                        j = -1;
                    }
                    else
                    {
                        j--;
                    }
                }

                //  Buscar ) ultimo
                j = start + 2;
                bool find = true;
                while (find)
                {
                    // The scan stops at the first ")" after the operator, which closes the list.
                    // If there is no ")", Substring throws, and EvalExpression catches it.
                    if (expression.Substring(j, 1).Equals(")"))
                    {
                        count = j - previous + 1;
                        find = false;
                    }
                    else
                    {
                        j++;
                    }
                }

                conditions.Add(expression.Substring(previous, count));
            }
            return conditions;
        }
        //Just copies the part you're interested
        private static string[] SubArray(string[] array, int start, int final, int length)
        {
            // Copies positions from start up to but not including final; callers pass length as
            // final - start.
            int j = 0;
            string[] subArray = new string[length];

            for (int i = start; i < final; i++)
            {
                subArray[j] = array[i];
                j++;
            }
            return subArray;
        }

        private static List<string> DeleteDuplicate(List<string> parameters)
        {
            // Keeps the first occurrence of each name, in its original order.
            List<string> eliminateDuplicate = new List<string>();

            foreach (string v in parameters)
            {
                if (!eliminateDuplicate.Contains(v))
                    eliminateDuplicate.Add(v);
            }

            return eliminateDuplicate;

        }
    }
    #endregion

}
