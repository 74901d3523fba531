/*
 * Carries a password check result: a message plus a numeric score that stays NOT_STRONG (0) when
 * only a message is given.
 */
namespace TELLERA.Components.Utils
{
    public class PasswordStrength
    {
        public static int NOT_STRONG = 0;

        public PasswordStrength(string message)
        {
            m_message = message;
        }

        public PasswordStrength(int strength, string message)
        {
            m_strength = strength;
            m_message = message;
        }

        public int Strength
        {
            get
            {
                return m_strength;
            }
        }

        public string Message
        {
            get
            {
                return m_message;
            }
        }

        private string m_message;
        /// <summary>
        /// The initializer runs before either constructor body, so the message-only constructor
        /// leaves the score at NOT_STRONG.
        /// </summary>
        private int m_strength = NOT_STRONG;
    }
}
