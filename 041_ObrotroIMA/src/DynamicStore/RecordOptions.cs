using System;
using Obrotro.IMA.Framework;

namespace Obrotro.IMA.DynamicStore
{
	/******************************************************************************************
	 *                                                                                        *
	 *    T H I S   F I L E   I S   G E N E R A T E D   B Y   C O D E   P R E P R O C E S S    *
	 *        Do not edit by hand, your work will be lost on the next rebuild!                *
	 *  ->    To change the content:  Edit the ImaToCs files in the IMA_Library project    <- *
	 *  -> To change the header/trailer:  Edit ImaCs.Head and ImaCs.Tail in IMA_Library    <- *
	 *                                                                                        *
	 ******************************************************************************************/

	#region RecordOptions enum

	[Flags]
	public enum RecordOptions : int
	{
		None = 0,
		ZoneLevelOnly = 0x0001,
		NoDelay = 0x0002
	}

	#endregion
}
