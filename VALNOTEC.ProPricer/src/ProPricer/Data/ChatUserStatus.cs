using System;

namespace VALNOTEC.ProPricer.Data
{
	[Serializable]
	public enum ChatUserStatus : Byte
	{
		Offline = 0,
		Online  = 1,
	}
}
