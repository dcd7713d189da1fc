/*
 * Decides whether each incoming WCF call may run by comparing the called endpoint against
 * allowed-operation claims. CheckAccessCore builds "absolute path/action name" from the message's
 * To and Action headers. It then searches the claim sets issued by ClaimSet.System, which is the
 * issuer CustomAuthorizationPolicy uses, for a claim whose resource equals that string. A match
 * allows the call. Otherwise the caller's identity is turned into a readable name, logged, and the
 * call is refused.
 */
using System.IdentityModel.Claims;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    public class CustomAuthorizationManager : ServiceAuthorizationManager
    {
        private readonly ILogContext _trace;

        public CustomAuthorizationManager(ILogContext traceSource)
        {
            _trace = traceSource;
        }

        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            string dispatchEndpoint = GetEndpointAction(operationContext);
            
            foreach (ClaimSet claimset in operationContext.ServiceSecurityContext.AuthorizationContext.ClaimSets)
            {
                // Only system-issued sets are searched, so a claim of the same type from any other
                // issuer allows nothing.
                if (claimset.Issuer == ClaimSet.System)
                {
                    foreach (Claim claim in claimset.FindClaims("http://connector.cloud.com/claims/allowedoperation", Rights.PossessProperty))
                    {
                        if (dispatchEndpoint == claim.Resource.ToString())
                            return true;
                    }
                }
            }

            // The requestor's name is looked up only on this refusal path; an allowed call never
            // resolves it.
            string requestorInfo = GetRequestorInfo(operationContext.ServiceSecurityContext);
            _trace.Log.Information($"CustomAuthorizationManager.CheckAccessCore: {requestorInfo} Not Authorized: dispatchEndpoint = {dispatchEndpoint}.");
            return false;
        }

        private string GetEndpointAction(OperationContext operationContext)
        {
            // If reading the headers throws, the error is logged and the result stays empty. An
            // empty endpoint then matches only a claim whose resource is also empty.
            string endpointAction = string.Empty;
            try
            {
                string absolutePath = GetAbsolutePathFromContext(operationContext);
                string actionFromContext = GetActionFromContext(operationContext);
                endpointAction = string.Join("/", absolutePath, actionFromContext);
            }
            catch (System.Exception ex)
            {
                _trace.Log.Error($"CustomAuthorizationManager.GetEndpointAction: ERROR {ex}");
            }

            return endpointAction;
        }

        private static string GetRequestorInfo(ServiceSecurityContext secContext)
        {
            string requestorName = string.Empty;

            // The text starts as the primary identity's name; it stays empty when the context or
            // the identity is null.
            requestorName += secContext?.PrimaryIdentity?.Name;

            const int escapeTokenSize = 30; // hm fecking arbitrary, proper way to do it would be to check the authtype bools on the windowsIdentity...
            // Takes the first group whose SID string is longer than 30 characters. Short SIDs such
            // as "S-1-5-32-544" are skipped, while long ones such as the S-1-5-80 service SIDs
            // qualify.
            string sidString = secContext?.WindowsIdentity.Groups?.FirstOrDefault(g => g.Value.Length > escapeTokenSize)?.Value;

            string userName = string.Empty;
            if (sidString != null)
            {
                var sid = new SecurityIdentifier(sidString);
                var ntAccount = sid.Translate(typeof(NTAccount));
                userName = ntAccount.Value;
            }

            // When a long SID was found, the text reads "<translated account> running as <primary
            // name>"; otherwise it is the primary name alone.
            return !string.IsNullOrEmpty(sidString) ? $"{userName} running as {requestorName}" : requestorName;
        }

        private static string GetActionFromContext(OperationContext operationContext)
        {
            string[] split;
            string result = string.Empty;

            if (operationContext.RequestContext != null)
            {
                split = operationContext.RequestContext.RequestMessage.Headers.Action.Split('/');
            }
            else
            {
                split = operationContext.IncomingMessageHeaders.Action.Split('/');
            }

            // Only the text after the last '/' is kept. An action with no '/' is returned whole,
            // because Split always yields at least one element.
            if (split.Length > 0)
            {
                result = split[split.Length - 1];
            }

            return result;
        }

        private static string GetAbsolutePathFromContext(OperationContext operationContext)
        {
            return operationContext.RequestContext?.RequestMessage.Headers.To.AbsolutePath
                   ?? operationContext.IncomingMessageHeaders.To.AbsolutePath;
        }
    }
}
