/*
 * Runs workpaper commands against an index sheet and a target worksheet at three stages: import,
 * link and removal. GetCommands merges a fixed default list with the comma-separated names from
 * the template and from the workpaper record. GetCommand then turns each name into an
 * IImportCommand, and unknown names are dropped after a warning. Each stage awaits the commands
 * one after another in that merged order. A command that throws is logged and the remaining
 * commands still run. The index sheet's column info is read once in the constructor and handed to
 * the commands that need it.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Model;
using Workpapers.Next.Repositories;
using Workpapers.Next.Common;
using Workpapers.Next.Import.General;

namespace Workpapers.Next.Import
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Import.AutoReconciliation;

    public class CommandRunner
    {
        private readonly Worksheet _indexSheet;
        private readonly Worksheet _targetWorksheet;
        private readonly WorkbookConfig _config;
        private readonly ILogger _logger;
        private readonly List<ColumnInfo> _indexColumns;

        public CommandRunner(Worksheet indexSheet, Worksheet targetWorksheet, WorkbookConfig config, ILogger logger = null)
        {
            _indexSheet = indexSheet;
            _targetWorksheet = targetWorksheet;
            _config = config;
            _logger = logger ?? Log.Logger;
            // Column info is captured once here, so columns added to the index sheet after
            // construction are not seen by commands built from it.
            _indexColumns = _indexSheet.GetColumnInfo();
        }

        /// <summary>
        /// commandNames narrows the run to the named commands. Null or an empty list runs every
        /// merged command.
        /// </summary>
        public async Task RunImportCommands(WorkpaperSelectionResult selectionResult, List<string> commandNames = null)
        {
            var commands = GetCommands(selectionResult, commandNames);
            foreach (var command in commands)
                try
                {
                    await command.RunOnImport(_indexSheet, _targetWorksheet, selectionResult);
                }
                catch (System.Exception e)
                {
                    // The import stage logs through LogBootstrapper.AddThreadDetails rather than
                    // _logger directly. In every stage the loop moves on to the next command after
                    // logging.
                    LogBootstrapper.AddThreadDetails(_logger).Error(e, "Error whilst running {command} while {Timing}.", command.GetType().Name, "Importing");
                }
        }

        public async Task RunLinkCommands(WorkpaperSelectionResult selectionResult)
        {
            var commands = GetCommands(selectionResult);
            foreach (var command in commands)
                try
                {
                    await command.RunOnLink(_indexSheet, _targetWorksheet, selectionResult);
                }
                catch (System.Exception e)
                {
                    _logger.Error(e, "Error whilst running {command} while {Timing}.", command.GetType().Name, "Linking");
                }
        }
        
        public async Task RunRemovalCommands(WorkpaperSelectionResult selectionResult, string sortId)
        {
            var commands = GetCommands(selectionResult);
            foreach (var command in commands)
                try
                {
                    await command.RunOnRemoval(_indexSheet, _targetWorksheet, selectionResult, sortId);
                }
                catch (System.Exception e)
                {
                    _logger.Error(e, "Error whilst running {command} while {Timing}.", command.GetType().Name, "Removing");
                }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "linkreferences" falls to the default branch.
        /// That branch warns through the static Log rather than _logger and returns null, which
        /// GetCommands filters out. A new command needs a case here before it can run.
        /// </summary>
        private IImportCommand GetCommand(string command)
        {
            IImportCommand cmd = null;
            switch (command)
            {
                case "LinkReferences":
                    cmd = new LinkReferences(_config, _indexColumns);
                    break;
                case "LinkCategoryName":
                    cmd = new Workpapers.Next.Import.General.LinkCategoryName();
                    break;
                case "LinkWorksheetTitle":
                    cmd = new LinkWorksheetTitle(_config, _indexColumns);
                    break;
                case "DefaultReconciliationField":
                    cmd = new DefaultReconciliationField(_config, _indexColumns);
                    break;
                case "SetWorkpaperChecklistCount":
                    cmd = new SetWorkpaperChecklistCount(_config, _indexColumns);
                    break;
                case "RecalculateNamedRange":
                    cmd = new RecalculateNamedRange();
                    break;
                case "Class.ImportProperty":
                    cmd = new ImportRentalProperty(_config);
                    break;
                case "ImportDebtors":
                    cmd = new ImportDebtors(_config);
                    break;
                case "ImportCreditors":
                    cmd = new ImportCreditors(_config);
                    break;
                case "ImportBAS":
                    cmd = new ImportBAS(_config);
                    break;
                case "ImportWages":
                    cmd = new ImportWages(_config);
                    break;
                case "DeleteFlaggedRanges":
                    cmd = new DeleteFlaggedRanges();
                    break;
                default:
                    Log.Warning("Unable to find command: {Command}", command);
                    break;
            }

            return cmd;
        }

        private IEnumerable<string> DefaultCommands()
        {
            var defaultCommands = new List<string> { "SetWorkpaperChecklistCount", "DeleteFlaggedRanges" };
            // In trial balance mode the defaults grow from two commands to four.
            if (_config.ApplicationType.Mode == Mode.TrialBalance)
            {
                defaultCommands.Add("DefaultReconciliationField");
                defaultCommands.Add("LinkReferences");
            }

            return defaultCommands;
        }

        /// <summary>
        /// Whitespace is stripped everywhere, even inside names, before splitting. For example, "
        /// Import BAS, ,ImportWages" yields "ImportBAS" and "ImportWages", and the empty entry is
        /// dropped. Null or blank input yields no names.
        /// </summary>
        private static IEnumerable<string> ConvertCommandString(string commands)
        {
            // remove all whitespace
            return string.IsNullOrWhiteSpace(commands) is false ?
                Regex.Replace(commands, @"\s+", string.Empty).Split(',').Where(c => !string.IsNullOrWhiteSpace(c)) :
                Enumerable.Empty<string>();
        }

        private IEnumerable<IImportCommand> GetCommands(WorkpaperSelectionResult selectionResult, List<string> commandNames = null)
        {
            var defaultCommands = DefaultCommands();
            var templateCommands = ConvertCommandString(selectionResult.TemplateDetailedWorkpaper.Commands);
            var workpaperCommands = ConvertCommandString(selectionResult.WorkpaperRecord.Commands);

            // When names are given, only commands whose name is among them are run, ignoring case.
            // The names come split on '.', so they are joined back to match a name such as
            // "Class.ImportProperty".
            var names = commandNames?.Any() == true ? "." + string.Join(".", commandNames) + "." : null;

            // Union keeps first-appearance order, so defaults run first, then template commands,
            // then workpaper commands. A name listed in several places runs once, compared
            // case-sensitively. With names ".Class.ImportProperty.", the entry
            // "Class.ImportProperty" matches. ToArray builds each command object once per call.
            return defaultCommands.Union(templateCommands).Union(workpaperCommands).Distinct()
                .Where(c => names == null || names.IndexOf("." + c + ".", System.StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(GetCommand).Where(c => c != null).ToArray();
        }
    }
}
