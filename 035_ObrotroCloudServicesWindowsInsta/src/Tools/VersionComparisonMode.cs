namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
    public enum VersionComparisonMode
    {
        /// <summary>
        /// Compare version as-is
        /// </summary>
        Full = 0,

        /// <summary>
        /// Compare version but revision will be definitely considered 0s
        /// </summary>
        MajorMinorBuild= 1,

        /// <summary>
        /// Major, minor and build must be equal (revision considered 0s), whatever the compare allows
        /// </summary>
        ExactBuildMatch = 2
    }
}
