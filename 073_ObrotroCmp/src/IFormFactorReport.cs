/*
 * Exposes a device form factor and an event for reporting it.
 */
using System;

namespace Obrotro.Cmp
{
    public interface IFormFactorReport
    {
        DeviceType FormFactor { get; }
        event EventHandler ReportFormFactor;
    }
}
