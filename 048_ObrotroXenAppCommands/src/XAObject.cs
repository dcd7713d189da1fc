/*
 * Base for every data object here; each new instance is stamped with the name of the machine where
 * it was constructed.
 */
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    [DataContractAttribute()]
    public abstract class XAObject
    {
        #region Constructors
        protected XAObject()
        {
            this.MachineName = System.Environment.MachineName;
        }
        #endregion
        [DataMemberAttribute]
        public string MachineName
        {
            get;
            internal set;
        }
    }
}
