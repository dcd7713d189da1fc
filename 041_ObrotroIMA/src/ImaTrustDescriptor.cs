/*
 * Plain record of a type description and primary, alias and parent names, plus three flags: node
 * type known, tree node and local scope.
 */
namespace Obrotro.IMA
{
	public class ImaTrustDescriptor : ImaCustomData
	{
		// OPAQUEDATA_GETTRUSTDESCRIPTORS

		#region Properties
		public string TypeDesc
		{
			get;
			set;
		}

		public string PrimaryName
		{
			get;
			set;
		}

		public string AliasName
		{
			get;
			set;
		}

		public string ParentName
		{
			get;
			set;
		}

		public bool NodeTypeKnown
		{
			get;
			set;
		}

		public bool TreeNode
		{
			get;
			set;
		}

		public bool LocalScope
		{
			get;
			set;
		}
		#endregion
	}
}
