/*
 * Names the OEM variants, each fixed to an explicit number, 0 and 10.
 */
namespace TELSALIA.Logic.OS
{
	public enum OEMType { Contex = 0, Lorbevik = 10 }
}
