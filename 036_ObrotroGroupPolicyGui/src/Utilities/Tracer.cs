using System.Diagnostics;

namespace Obrotro.GroupPolicy
{
    /// <summary>
    /// The visibility of a traced method. Declared in Obrotro.GroupPolicy so that, in the snap-ins' code, the name is
    /// found before the Accessibility namespace that Windows Forms brings.
    /// </summary>
    public enum Accessibility
    {
        Public,
        Protected,
        Internal,
        Private
    }
}

namespace Obrotro.GroupPolicy.Utilities.Diagnostics
{
    /// <summary>Traces method entry and exit per component, through System.Diagnostics.Trace.</summary>
    public sealed class Tracer
    {
        public static readonly Tracer Gui = new Tracer("Gui");

        private Tracer(string component)
        {
            Component = component;
        }

        public string Component { get; }

        public void Entry(Accessibility accessibility, string className, string methodName)
        {
            Trace.WriteLine(Component + ": enter " + accessibility.ToString().ToLowerInvariant() + " " + className + "." + methodName);
        }

        public void Exit(Accessibility accessibility, string className, string methodName)
        {
            Trace.WriteLine(Component + ": leave " + accessibility.ToString().ToLowerInvariant() + " " + className + "." + methodName);
        }
    }
}
