using System;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The languages offered by the language selection.
    /// </summary>
    [Flags]
    public enum LanguageEnum
    {
        English = 1,
        German = 2,
        /// <summary>
        /// Alias of English (1), so the two values cannot be told apart at run time.
        /// </summary>
        BritishEnglish = English
    }
}
