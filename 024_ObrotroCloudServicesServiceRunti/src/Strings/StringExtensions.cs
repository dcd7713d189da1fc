using System;

namespace Obrotro.CloudServices.ServiceRuntime.Strings
{
    internal static class StringExtensions
    {
        public static string ReplaceEx(this string self, string oldString, string newString, StringComparison comparison)
        {
            // Every occurrence is replaced. Each search resumes just after the text inserted by the
            // previous replacement.
            int prevIndex = self.IndexOf(oldString, comparison);
            if (oldString.Length == 0)
                return self;
            while (prevIndex != -1)
            {
                self = self.Remove(prevIndex, oldString.Length).Insert(prevIndex, newString);
                prevIndex = self.IndexOf(oldString, prevIndex + newString.Length, comparison);
            }
            return self;
        }
    }
}
