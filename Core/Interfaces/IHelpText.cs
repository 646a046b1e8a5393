/*
 * Title and header line shown above the usage text.
 */
namespace torneTec.SetupGen.PreMastersetup.Core.Interfaces
{
    public interface IHelpText
    {
        string GetHelpTitle();
        string GetHelpHeaderText();
    }
}
