/*
 * Builds and shows a help dialog for an adorner. DisplayHelp takes the header and description from
 * the adorned item: a block mode chosen in a list, a parameter or a port; any other item logs a
 * warning and shows nothing. Both texts are reduced to a small rich-text subset, and the header is
 * then made bold and larger.
 */
using System;
using System.Text.RegularExpressions;
using BlockDefs;
using LEGO.WelraLor.Logger;
using Managers;
using Model;
using System.Linq;
using System.Reflection;

namespace Views {
  public class ContextHelp {
    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private readonly ILocalizationHelper locHelper;

    private readonly BaseAdorner adorner;

	private static readonly string HEADERSEPARATOR = " — ";

	private static string[] allowedMarkup = new string[] {"<b>", "</b>", "<br/>"};

    public ContextHelp(BaseAdorner adorner) {
      locHelper = BuildConfigurationManager.Instance.LocalizationHelper;
      this.adorner = adorner;
    }

    public void DisplayHelp() {

      // Determine the items to display and set.
      var iad = adorner.IAdornable;
      logger.Debug("Adorner is " + adorner + ", adornable is " + iad + "/" + iad.GetType());
      string header;
      string description;
      // Mode help needs both an instruction and a list adorner; the active mode is found from the
      // root of the list chain.
      if (iad is Instruction && adorner is ListAdorner) {
        logger.Debug("Show help for block mode for " + adorner.IAdornable);
        var listAdorner = adorner as ListAdorner;
        var activeModeElement = FindElementForActiveMode(listAdorner);
        header = ComputeHeader(activeModeElement, iad as Instruction);
        description = activeModeElement.Description;
      }
      else if (adorner.IAdornable is IParameter) {
        logger.Debug("Show help for parameter " + adorner.IAdornable);
        var iParameter = adorner.IAdornable as IParameter;
        header = iParameter.Definition.DisplayName(locHelper);
        description = iParameter.Definition.Description(locHelper);
      }
      else if (adorner.IAdornable is Port) {
        logger.Debug("Show help for port " + adorner.IAdornable);
        var port = adorner.IAdornable as Port;
        header = port.Definition.DisplayName(locHelper);
        description = port.Definition.Description(locHelper);
      }
      else {
        logger.Warn("Unable to show help for " + adorner +
                     ", adornable " + adorner.IAdornable);
        return;
      }
      AppManager.Instance.GUIManager.DialogController.DisplayHelpDialog(
        FormatAsHeader(EncodeAsRichText(header)) +
        EncodeAsRichText(description)
      );
    }

	/// <summary>
	/// Paragraph and line-break tags become newlines, and escaped angle brackets are decoded before
	/// tags are stripped, so "&lt;p&gt;&amp;lt;b&amp;gt;Hi&amp;lt;/b&amp;gt;&lt;/p&gt;" becomes
	/// "&lt;b&gt;Hi&lt;/b&gt;" followed by a newline.
	/// </summary>
	private string EncodeAsRichText(string description) {
	  return EscapeDisplayConstructs(
	    description.Replace("<p>", string.Empty)
	      .Replace("</p>", "\n")
	      .Replace("<br/>", "\n")
	      .Replace("&gt;", ">")
	      .Replace("&lt;", "<")
	  );
	}

	/// <summary>
	/// Removes every tag except &lt;b&gt;, &lt;/b&gt; and &lt;br/&gt;. The evaluator is built once
	/// and kept in the static field.
	/// </summary>
	private string EscapeDisplayConstructs(string str) {
      var result = str;
      var searchRegex = @"<[^>]*>";
      if (wr == null) {
        wr = match => allowedMarkup.Contains(match.Value) ? match.Value : string.Empty;
      }
	  result = Regex.Replace(result, searchRegex, wr);
	  return result;
	}

	private static MatchEvaluator wr;
	
	/// <summary>
	/// Climbs to the top list, then asks that list for its matching leaf.
	/// </summary>
	private ListAdornerElement FindElementForActiveMode(ListAdorner menu) {
	  var parent = menu;
	  while (parent.ParentListAdorner != null) {
	    parent = parent.ParentListAdorner;
	  }
	  return parent.FindMatchingLeaf();
	}
	
	/// <summary>
	/// Prefixes the titles of every list between the element and the root, leaving out the root's
	/// own title; for an element that sits directly in the root list, the block's name is prefixed
	/// instead. A label "Degrees" in a list "Rotate" under the root gives "Rotate — Degrees";
	/// directly in the root it gives the block name, the separator and then "Degrees".
	/// </summary>
	private string ComputeHeader(ListAdornerElement activeModeElement, Instruction instruction) {
      var result = activeModeElement.Label;
      var adorners = activeModeElement.ListAdorner;
      while (adorners != null) {
        if (adorners.ParentListAdorner != null) {
          result = adorners.Title + HEADERSEPARATOR + result;
        }
        adorners = adorners.ParentListAdorner;
      }
      
      if (activeModeElement.ListAdorner.ParentListAdorner == null) {
        var blockTitle = instruction.BlockDefinition.DisplayName(locHelper);
        var heading = blockTitle + HEADERSEPARATOR;
        result = heading + result;
      }
      
      return result;
    }
	
	/// <summary>
	/// This runs after encoding, so its size tag is not stripped.
	/// </summary>
	private string FormatAsHeader(string header) {
	  header = "<b><size=+2>" + header + "</size></b>" + "\n" + "\n";
	  return header;
	}
  }
}
