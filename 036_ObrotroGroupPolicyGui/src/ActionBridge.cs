using System;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// Load actions
    /// </summary>
    public sealed class ActionBridge
    {
        /// <summary>
        /// Refresh handler
        /// </summary>
        public event EventHandler Refresh;

        public void ExecuteRefresh(){
            // Nothing happens when no view has subscribed.
            if(Refresh != null){
                Refresh(this, EventArgs.Empty);
            }
        }
    }
}
