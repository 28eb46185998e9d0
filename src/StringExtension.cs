namespace Slide3
{
    public static class StringExtension
    {
        /// <summary>
        /// Replaces each trailing space with an underscore, so a results folder named after the
        /// file does not end in a space: "slope  " gives "slope__". Other spaces stay.
        /// </summary>
        public static string ReplaceTrailingSpaceWithUnderscore(this string text)
        {
            string trimmed = text.TrimEnd(' ');
            return trimmed + new string('_', text.Length - trimmed.Length);
        }
    }
}
