// Written for the XenApp commands service (052's LoadEvaluatorModel), which names this type and no
// file holds it: the scope argument of ILms.AdminLoadObject.
namespace Obrotro.IMA
{
    /// <summary>
    /// What ILms.AdminLoadObject reads for a load object uid.
    /// </summary>
    public enum LMLoadObjectType : ushort
    {
        /// <summary>
        /// The load evaluator together with its rules.
        /// </summary>
        ADMIN_LE_WITH_RULES = 1,
    }
}
