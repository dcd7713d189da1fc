namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    using System.ServiceModel;

    /// <summary>
    /// Defines Extensions to the ICommunicationObject.
    /// </summary>
    public static class CommunicationObjectExtensions
    {
        /// <summary>
        /// This method wrap the close call and abort on any exception.
        /// </summary>
        /// <param name="communicationObject"> ICommunicationObject to be closed.</param>
        public static void Dispose(this ICommunicationObject communicationObject)
        {
            CommunicationObjectExtensions.DisposeEx(communicationObject);
        }

        /// <summary>
        /// Objects that are not communication objects are ignored. Any other exception from Close
        /// is swallowed without aborting, so the channel may stay open.
        /// </summary>
        public static void DisposeEx<T>(this T communicationObject)
        {
            var comminucationObj = communicationObject as ICommunicationObject;
            if (comminucationObj != null)
            {
                try
                {
                    comminucationObj.Close();
                }
                catch (CommunicationException)
                {
                    comminucationObj.Abort();
                }
                catch (System.TimeoutException)
                {
                    comminucationObj.Abort();
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
