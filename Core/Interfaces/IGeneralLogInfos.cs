namespace torneTec.SetupGen.PreMastersetup.Core.Interfaces
{
    /// <summary>
    /// Either value may be null when its assembly attribute is missing.
    /// </summary>
    public interface IGeneralLogInfos
    {
        string ProgramFileVersion();
        string ProgramCopyright();
    }
}
