/*
 * Writes an English language folder into the temp folder, initialises UtilityUxLabels from it, and
 * then checks labels, tips and axis texts, the function data that ApiScriptDb builds from API.xml,
 * and the enum texts. The labels and ApiScriptDb are read through static members, so each test's
 * Initialize call replaces what an earlier test loaded.
 */
using Prilarel.Model.Shared;

namespace Prilarel.Tests.ModelShared;

// UtilityEnumToString reads its texts once, on first use, from the labels: only this class touches either.
public class LabelTests : TempFolder
{
	/// <summary>
	/// Holds an enum term table whose first title is padded with spaces, one library function that
	/// uses that enum, and global words.
	/// </summary>
	private const string Api = """
		<ROOT>
		  <SECTION ID="API_ENUM_COLORS">
		    <TERM_TABLE TITLE="C_Color"><TERM_ITEM><TITLE> Red </TITLE><VALUE>The red colour</VALUE></TERM_ITEM><TERM_ITEM><TITLE>Blue</TITLE><VALUE /></TERM_ITEM></TERM_TABLE>
		  </SECTION>
		  <SECTION ID="MATH">
		    <LIBRARY><NAME>Math</NAME><FUNCTIONS><FUNCTION>
		      <IDENTIFIER>Max</IDENTIFIER><RETURN_TYPE>C_Color</RETURN_TYPE><SCRIPT_TYPE>alert, All</SCRIPT_TYPE>
		      <DESCRIPTION>Larger
		        of two</DESCRIPTION>
		      <PARAMETERS><PARAMETER><IDENTIFIER>a</IDENTIFIER><TYPE>C_Color</TYPE><DESCRIPTION>first</DESCRIPTION></PARAMETER></PARAMETERS>
		    </FUNCTION></FUNCTIONS></LIBRARY>
		  </SECTION>
		  <GLOBAL_WORDS><WORD ID="BarTypeDay">Daily</WORD><WORD ID="OrderTypeBracketLimit">Bracket limit</WORD>
		    <WORD ID="BrokerConnectionStatusConnectedAndInitialized">Connected</WORD></GLOBAL_WORDS>
		</ROOT>
		""";

	/// <summary>
	/// Gives a grid item the same ID as the control item, and repeats a global word from API.xml
	/// with a different text.
	/// </summary>
	private const string UserInterface = """
		<ROOT>
		  <SECTION ID="Chart">
		    <CONTROL_TABLE><CONTROL_ITEM ID="Zoom"><TITLE>Zoom</TITLE><VALUE>Zoom in</VALUE></CONTROL_ITEM></CONTROL_TABLE>
		    <GRID_TABLE><GRID_ITEM ID="Zoom"><TITLE>Ignored</TITLE><VALUE>Ignored</VALUE></GRID_ITEM></GRID_TABLE>
		    <CHART_TABLE><CHART_ITEM ID="Price"><TITLE>Price</TITLE><VALUE>Price chart</VALUE><XAXIS>Time</XAXIS><YAXIS>USD</YAXIS></CHART_ITEM></CHART_TABLE>
		  </SECTION>
		  <GLOBAL_WORDS><WORD ID="BarTypeDay">Later</WORD></GLOBAL_WORDS>
		</ROOT>
		""";

	/// <summary>
	/// Writes the three files Initialize reads from the language folder; the connections file is
	/// only an empty root.
	/// </summary>
	private void WriteLanguage(string api, string userInterface)
	{
		Directory.CreateDirectory(PathOf("English"));
		File.WriteAllText(PathOf("English", "API.xml"), api);
		File.WriteAllText(PathOf("English", "UserInterface.xml"), userInterface);
		File.WriteAllText(PathOf("English", "Connections.xml"), "<ROOT/>");
	}

	[Fact]
	public void Labels_AndEnumTexts_ComeFromTheLanguageFolder()
	{
		WriteLanguage(Api, UserInterface);

		UtilityUxLabels.Initialize(Folder, "English");

		// Section and ID lookups ignore case, and an unknown ID comes back as the label itself.
		Assert.Equal(("Zoom", "Zoom in", "Missing"), (UtilityUxLabels.GetLabel("chart", "ZOOM"), UtilityUxLabels.GetTip("Chart", "Zoom"), UtilityUxLabels.GetLabel("Chart", "Missing")));
		Assert.Equal(("Price chart", "Time", "USD"), (UtilityUxLabels.GetTip("Chart", "Price"), UtilityUxLabels.GetXAxis("Chart", "Price"), UtilityUxLabels.GetYAxis("Chart", "Price")));
		// Daily, the API file's text, is expected rather than the user-interface file's Later.
		Assert.Equal(("Daily", ""), (UtilityUxLabels.GetLabel("BarTypeDay"), UtilityUxLabels.GetTip("", "BarTypeDay")));

		var max = Assert.Single(ApiScriptDb.AllLibraries["Math"].Functions);
		// The padded title is trimmed, and the C_Color type resolves to its enum terms for both
		// the return value and the parameter.
		Assert.Equal(["Red", "Blue"], max.ReturnEnums.Select(term => term.Name));
		Assert.Equal(["Red", "Blue"], max.Parameters.Single().Enums.Select(term => term.Name));
		// The alert, All script type gives AllResourceTypes plus one Alert entry, and the
		// description's line break and indent collapse to single spaces.
		Assert.Equal((true, ResourceType.Alert, "Larger of two ", "a"), (max.AllResourceTypes, Assert.Single(max.ResourceTypes), max.Description, max.Parameters.Single().Identifier));

		Assert.Equal("Daily", BarType.Day.ConvertBarType());
		Assert.Equal("Bracket limit", OrderType.BracketLimit.ConvertOrderType());
		// Market has no global word, so it converts to empty text.
		Assert.Equal("", OrderType.Market.ConvertOrderType());
		// The same status reads Connected only when the flag is true.
		Assert.Equal("Importing Accounts", BrokerAdapterStatusType.ConnectedAndInitialized.ConvertBrokerAdapterStatusType(false));
		Assert.Equal("Connected", BrokerAdapterStatusType.ConnectedAndInitialized.ConvertBrokerAdapterStatusType(true));
	}

	[Fact]
	public void Labels_RejectADuplicateControlOrAMissingFile()
	{
		// The added item's ID differs only in case, yet it still counts as a duplicate and makes
		// Initialize throw.
		WriteLanguage(Api, UserInterface.Replace("</CONTROL_TABLE>", "<CONTROL_ITEM ID=\"zoom\"><TITLE>Again</TITLE><VALUE /></CONTROL_ITEM></CONTROL_TABLE>"));

		Assert.Throws<ArgumentException>(() => UtilityUxLabels.Initialize(Folder, "English"));
		// A language with no folder fails with DirectoryNotFoundException.
		Assert.Throws<DirectoryNotFoundException>(() => UtilityUxLabels.Initialize(Folder, "Klingon"));
	}
}
