// Stand-in for the IDE framework: the auto-declare dialog, which declares a variable that a text names. Its
// stand-in declares nothing.
using System;

namespace PELTELOR.ElreVia.AutoDeclare
{
	/// <summary>A variable declaration made by auto-declare.</summary>
	public interface IAutoDeclare
	{
	}

	public interface IAutoDeclareService
	{
		IAutoDeclare[] Invoke2(int nProjectHandle, Guid objectGuid, string stName, bool bForceDialog, string stPreselectedType, string stPreselectedScope);
	}

	public sealed class AutoDeclareService : IAutoDeclareService
	{
		public IAutoDeclare[] Invoke2(int nProjectHandle, Guid objectGuid, string stName, bool bForceDialog, string stPreselectedType, string stPreselectedScope)
		{
			return new IAutoDeclare[0];
		}
	}
}
