namespace System.Reflection
{
    /// <summary>
    /// The source control commit the service assembly was built from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AssemblyServiceCommitAttribute : Attribute
    {
        public AssemblyServiceCommitAttribute(string commit) { Commit = commit; }

        public string Commit { get; }
    }

    /// <summary>
    /// The long (display) name of the service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AssemblyServiceLongNameAttribute : Attribute
    {
        public AssemblyServiceLongNameAttribute(string longName) { LongName = longName; }

        public string LongName { get; }
    }

    /// <summary>
    /// The short name of the service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AssemblyServiceNameAttribute : Attribute
    {
        public AssemblyServiceNameAttribute(string name) { Name = name; }

        public string Name { get; }
    }

    /// <summary>
    /// The offering the service belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AssemblyServiceOfferingAttribute : Attribute
    {
        public AssemblyServiceOfferingAttribute(string offering) { Offering = offering; }

        public string Offering { get; }
    }

    /// <summary>
    /// The production stage of the service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AssemblyServiceProductionStageAttribute : Attribute
    {
        public AssemblyServiceProductionStageAttribute(string productionStage) { ProductionStage = productionStage; }

        public string ProductionStage { get; }
    }
}
