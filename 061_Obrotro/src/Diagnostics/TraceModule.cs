namespace Obrotro.Diagnostics
{
    /// <summary>
    /// Base of the module classes that a <see cref="Trace"/> is bound to; the module class carries
    /// a <see cref="TracingModuleAttribute"/>.
    /// </summary>
    public abstract class TraceModule
    {
    }
}
