/*
 * Builds identifier strings from the current UTC time and 64 bits of a new GUID. The identifier
 * comes either from a fixed layout with an optional prefix or from an underscore-separated
 * template whose tokens are expanded one by one.
 */
using System;

namespace Rensavio.Common.UniqueIdGenerator.Standard
{
    public static class UniqueIdGenerator
    {
        public static string GenerateUniqueId()
        {
            return NewIdGenerate(string.Empty);
        }

        public static string GenerateUniqueId(string prefix)
        {
            return NewIdGenerate(prefix);
        }

        private static string NewIdGenerate(string prefix)
        {
            var buffer = Guid.NewGuid().ToByteArray();
            // The first eight GUID bytes are read as a signed long, so the number may be negative
            // and start with a minus sign.
            long guidNumber = BitConverter.ToInt64(buffer, 0);

            string newUniqueId = DateTime.UtcNow.ToString("yyyyMMddHHmmssfffffff") + "_" + guidNumber.ToString();

            // A prefix that is null, empty or only whitespace is left out entirely.
            if (string.IsNullOrEmpty(prefix) || string.IsNullOrWhiteSpace(prefix))
            {
                return newUniqueId;
            }
            else
            {
                return prefix + "_" + newUniqueId;
            }
        }

        public static string EvaluateExpression(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return string.Empty;
            }

            return EvaluationAlgorithm(expression);
        }

        private static string EvaluationAlgorithm(string expression)
        {
            string newIdString = string.Empty;
            // Each token is either a literal or "{arg,KEYWORD}". For example,
            // "ORD_{yyyyMMdd,DATE}_{6,GUID}" yields ORD, the UTC date, and six GUID-number
            // characters, joined by underscores.
            string[] splittedString = expression.Split('_');

            foreach (string element in splittedString)
            {
                string[] substring = element.Trim('{', '}').Split(',');
                string lastString = substring.Length > 1 ? substring[1] : substring[0];                

                switch (lastString)
                {
                    case "DATE":
                        newIdString += DateTime.UtcNow.ToString(substring[0]) + "_";
                        break;

                    case "GUID":
                        var buffer = Guid.NewGuid().ToByteArray();
                        long guidIdNumber = BitConverter.ToInt64(buffer, 0);
                        // The minus sign counts toward the requested length. A count above the
                        // digit string's length throws.
                        newIdString += guidIdNumber.ToString().Substring(0, Convert.ToInt32(substring[0])) + "_";
                        break;

                    default:
                        newIdString += substring[0] + "_";
                        break;
                }
            }

            // Strips the separator appended after the last token.
            return newIdString.Trim(' ', '_');
        }
    }
}
