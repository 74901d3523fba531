namespace TELLERA.Components.Utils
{
    public class PasswordChecker
    {
        /// <summary>
        /// Minimum accepted length; the score below also counts each character beyond it.
        /// </summary>
        private static int PASSWORD_LENGTH = 8;

        /// <summary>
        /// Performs a strength check on a given password. A valid password is at least PASSWORD_LENGTH
        /// characters long, contains at least one upper cased character, contains at least one number, 
        /// and contains at least one non alpha numeric character.
        /// </summary>
        /// <param name="password">A string containing the password to check.</param>
        public static PasswordStrength CheckPassword(string password)
        {
            // Null and short passwords are rejected before any other check, so they always get the
            // length message and strength NOT_STRONG.
            if (password == null || password.Length < PASSWORD_LENGTH)
            {
                return new PasswordStrength("is not long enough.");
            }

            int strength = password.Length - PASSWORD_LENGTH;
            int upperCount = 0;
            int numberCount = 0;
            int nonAlphaNumeric = 0;

            foreach(char c in password)
            {
                // Each character lands in at most one bucket, checked in this order; anything that
                // is not upper case, a number or lower case, such as punctuation, space or an
                // uncased letter, counts as non-alphanumeric.
                if (char.IsUpper(c))
                {
                    upperCount++;
                }
                else if (char.IsNumber(c))
                {
                    numberCount++;
                }
                else if (!char.IsLower(c))
                {
                    nonAlphaNumeric++;
                }
            }

            // Only the first unmet rule is reported, checked in this order.
            if (upperCount < 1)
            {
                return new PasswordStrength("must have at least one upper case character.");
            }
            else if (numberCount < 1)
            {
                return new PasswordStrength("must have at least one number.");
            }
            else if (nonAlphaNumeric < 1)
            {
                return new PasswordStrength("must have at least one non alpahanumeric character.");
            }
            // Score is extra length plus the three counts, so "Abcdef1!" (8 characters) scores
            // 0+1+1+1 = 3.
            return new PasswordStrength(strength+upperCount+numberCount+ nonAlphaNumeric, "This is a strong password.");
        }
    }
}
