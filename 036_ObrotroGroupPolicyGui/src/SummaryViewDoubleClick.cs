/*
 * Defines another void callback signature that takes a single Phase argument.
 */
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.Gui
{
    public delegate void SummaryViewDoubleClick(Phase phase);
}
