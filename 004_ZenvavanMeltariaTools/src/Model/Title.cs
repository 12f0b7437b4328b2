/*
 * Keeps an English and a Russian text for one label and picks one by culture code. An unknown code
 * reads and writes English, and a null or empty value is ignored with null returned.
 */
namespace Zenvavan.Meltaria.Tools.Model
{
    public class Title
    {
        public string English { get; set; }
        public string Russian { get; set; }

        public string Get(string code)
        {
            switch (code)
            {
                case "en-EN":
                    return English;
                // The code under which Set stores the Russian text.
                case "ru-RU":
                    return Russian;
                // Any other code, such as "de-DE", falls back to English.
                default:
                    return English;
            }
        }

        public string Set(string code, string value)
        {
            if (!string.IsNullOrEmpty(value))
                switch (code)
                {
                    // Because this branch is shared with default, Set("fr-FR", x) overwrites
                    // English.
                    case "en-EN":
                    default:
                        English = value;
                        return English;
                    case "ru-RU":
                        Russian = value;
                        return Russian;
                }

            return null;
        }

        /// <summary>
        /// The Get and Set overloads without a code only touch English.
        /// </summary>
        public string Get()
        {
            return English;
        }

        public string Set(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                English = value;
                return English;
            }

            return null;
        }
    }
}
