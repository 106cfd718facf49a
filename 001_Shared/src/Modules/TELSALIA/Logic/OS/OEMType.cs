namespace TELSALIA.Logic.OS
{
	public enum OEMType { Contex, Lorbevik }
}
