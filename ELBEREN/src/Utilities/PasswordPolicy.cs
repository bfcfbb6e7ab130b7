using System;
using System.Text.RegularExpressions;

namespace ELBEREN.Utilities
{
    /// <summary>
    /// Password rules: at least 8 characters with one upper-case letter, one lower-case letter, one
    /// digit and one special character.
    /// </summary>
    public static class PasswordPolicy
    {

        private static readonly int Minimum_Length = 8;
        private static readonly int Upper_Case_length = 1;
        private static readonly int Lower_Case_length = 1;
        private static readonly int NonAlpha_length = 1;
        private static readonly int Numeric_length = 1;

        /// <summary>
        /// method name:IsValid()
        /// Purpose: Validation for the written password inside the instance.
        /// </summary>
        /// <param name="password"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public static bool IsValid(string password, out string reason)
        {
            reason = string.Empty;

            // Checked first and case-sensitive: "Password1!" passes this test, while "mypassword"
            // is rejected here however long it is.
            if (password.Contains("password") || password.Contains("111111"))
            {
                reason = "Password strength is too weak.";
                return false;
            }

            // Every count must reach its minimum; for example "Abcdefg1" fails because it has no
            // special character.
            if (password.Length < Minimum_Length ||
                UpperCaseCount(password) < Upper_Case_length ||
                LowerCaseCount(password) < Lower_Case_length ||
                NumericCount(password) < Numeric_length ||
                NonAlphaCount(password) < NonAlpha_length)
            {
                reason = "The password supplied does not meet the minimum complexity requirements and must conform to the following: 8 characters minimum, consisting of: Uppercase (A through Z) Lowercase (a through z) Numbers (0 through 9) Special characters (such as !, $, #, %) characters.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// method name:UpperCaseCount()
        /// Purpose: Capital Letter The Count value in password
        ///          Checking password Capital letter length
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private static int UpperCaseCount(string password)
        {
            // Counts only ASCII A-Z, so accented capitals do not count.
            return Regex.Matches(password, "[A-Z]").Count;
        }

        /// <summary>
        /// method name:LowerCaseCount()
        /// Purpose: Lower letter The Count value in password
        ///          Checking password Lower letter length
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private static int LowerCaseCount(string password)
        {
            return Regex.Matches(password, "[a-z]").Count;
        }

        /// <summary>
        /// method name:NumericCount()
        /// Purpose: Numeric The Count value in password
        ///          Checking password Number length
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private static int NumericCount(string password)
        {
            return Regex.Matches(password, "[0-9]").Count;
        }

        /// <summary>
        /// method name:NonAlphaCount()
        /// Purpose: NonAlpha The Count value in password
        ///          Checking password NonAlpha charactor length
        ///          Purpose to finding special charactors without (_ .)
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private static int NonAlphaCount(string password)
        {
            // Underscore and dot are excluded, so "Abcdefg1_" still has no special character,
            // while a space or "!" counts.
            return Regex.Matches(password, @"[^0-9a-zA-Z\._]").Count;
        }
    }
}
