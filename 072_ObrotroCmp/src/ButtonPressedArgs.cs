/*
 * Event arguments carrying which button was pressed; only code inside this assembly can set the
 * button.
 */
using Obrotro.Cmp.Properties;
using System;

namespace Obrotro.Cmp
{
    public class ButtonPressedArgs : EventArgs
    {
        public ButtonId Button { get; internal set; }
    }
}
