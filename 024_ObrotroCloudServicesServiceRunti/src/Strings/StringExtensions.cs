using System;

namespace Obrotro.CloudServices.ServiceRuntime.Strings
{
    internal static class StringExtensions
    {
        public static string ReplaceEx(this string self, string oldString, string newString, StringComparison comparison)
        {
            // Every occurrence is replaced. Each search restarts from the beginning of the updated
            // string.
            int prevIndex = self.IndexOf(oldString, comparison);
            while (prevIndex != -1)
            {
                self = self.Remove(prevIndex, oldString.Length).Insert(prevIndex, newString);
                prevIndex = self.IndexOf(oldString, comparison);
            }
            return self;
        }
    }
}
