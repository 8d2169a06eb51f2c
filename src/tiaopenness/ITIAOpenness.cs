using System.Runtime.InteropServices;

namespace tiaopenness
{
    /// <summary>
    /// COM interface of CTIAOpenness: the calls another program makes to drive TIA Portal.
    /// Texts are returned together with their length, so a caller can size its buffer first.
    /// </summary>
    [ComVisible(true)]
    [Guid("c5d77165-caaf-423a-befd-0749eab46459")]
    public interface ITIAOpenness
    {
        int StartTIA(int iMode);

        int DisposeTIA();

        int OpenProject(string ProjectPath);

        int CloseProject();

        string GetStationList();

        int GetStationListLength();

        int CompileStation(string StationName);

        int ExportStation(string StationName, string ExportPath);

        int CreateOpcEditorXml(string ExportPath);

        string GetCreatedOpcEditorXml();

        string GetFaultyBlockNames();

        int GetFaultyBlockNamesLength();

        string GetUnresovledTypes();

        int GetUnresovledTypesLength();

        string GetUnresovledDatablocks();

        int GetUnresovledDatablocksLength();

        string GetUnresovledSymbols();

        int GetUnresovledSymbolsLength();

        string GetLastTiaError();

        int GetLastTiaErrorLength();
    }
}
