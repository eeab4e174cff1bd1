using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AddinExpress.MSO;
using ClosedXML.Excel;
using CredentialManagement;
using Newtonsoft.Json.Linq;
using Workpapers.Next;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.Addin
{
    /// <summary>
    /// The add-in's start, ribbon, backstage and keyboard jobs, raised as the Excel host example
    /// raises them. The licence server refuses; jobs behind it are run from the code after the check.
    /// </summary>
    [Collection("Addin")]
    public class AddinJobTests : IClassFixture<AddinServer>
    {
        private const string NotLicensed = "No licence is held for this user.";
        private readonly AddinServer _fixture;

        public AddinJobTests(AddinServer fixture)
        {
            _fixture = fixture;
            AddinServer.SignOut();
        }

        private static string UsernameLabel(AddinSession session) =>
            session.Control<ADXBackstageLabelControl>("adxBackstageLabelControl_a44e74ac3a8648899de7a5faced9693b").Caption;

        // An update published on the update server is downloaded on open and its installer run with
        // its parameters at shutdown.
        [Fact]
        public void Update_is_downloaded_on_open_and_installed_at_shutdown()
        {
            var name = "Setup-" + Guid.NewGuid().ToString("N") + ".sh";
            var ran = Path.Combine(Path.GetTempPath(), name + ".ran");
            using (var http = new HttpClient())
            {
                var installer = new StringContent("#!/bin/sh\necho \"$@\" > '" + ran + "'\n");
                Assert.True(http.PostAsync(_fixture.Server.BaseUrl + "/files/updates/stable/" + name + "?version=99.0.0.0&runParams=/S", installer).Result.IsSuccessStatusCode);
            }

            SetUpdateState(null);
            AppState.HasRunAutoUpdate = false;
            try
            {
                using (var session = new AddinSession(AddinSession.CreateWorkpaper(Guid.NewGuid())))
                {
                    Assert.Contains(session.MessageBoxes, m => m.StartsWith("A new version of the Smart Workpapers Add-in has been downloaded"));
                    var downloaded = Path.Combine(Path.GetTempPath(), name);
                    // Windows runs the downloaded .exe; here the script is made executable.
                    Process.Start("chmod", "+x " + downloaded).WaitForExit();

                    session.Module.OnBeginShutdown();
                    for (var i = 0; i < 100 && !File.Exists(ran); i++)
                    {
                        System.Threading.Thread.Sleep(100);
                    }

                    Assert.Equal("/S", File.ReadAllText(ran).Trim());
                    File.Delete(downloaded);
                    File.Delete(ran);
                }
            }
            finally
            {
                SetUpdateState(null);
            }
        }

        // The updater is made once per session and kept; a test starts it afresh on its own server.
        private static void SetUpdateState(object value)
        {
            typeof(AppState).GetField("_updaterClient", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
            typeof(AppState).GetField("_updaterResult", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        // The ribbon's groups and buttons follow the workbook's mode and product.
        [Theory]
        [InlineData(Mode.Index, ProductType.IxsaLia, "Status, Review, Workpaper Items, Reconciliation, Admin, Tools", false, true)]
        [InlineData(Mode.TrialBalance, ProductType.IxsaLia, "Status, Review, Workpaper Items, Connections, Reconciliation, Admin, Tools", true, false)]
        [InlineData(Mode.TrialBalance, ProductType.ActiveLedger, "Status, Review, Workpaper Items, Reconciliation, Admin, Tools", true, false)]
        [InlineData(Mode.None, ProductType.None, "Review, Reconciliation, Admin, Tools", false, false)]
        public void Ribbon_groups_follow_mode_and_product(Mode mode, ProductType product, string groups, bool referenceFormula, bool generateIndex)
        {
            var module = new AddinModule();
            module.UpdateRibbon(new ApplicationType(mode, product));

            var components = module.GetContainer().Components;
            Assert.Equal(groups, string.Join(", ", components.OfType<ADXRibbonGroup>().Where(g => g.Visible).Select(g => g.Caption)));
            Assert.Equal(referenceFormula, components.OfType<ADXRibbonButton>().Single(b => b.Caption == "Reference Formula").Visible);
            Assert.Equal(generateIndex, components.OfType<ADXRibbonButton>().Single(b => b.Caption == "Generate Index").Visible);
        }

        // An older workpaper's custom properties move to the hidden properties sheet on open,
        // leaving a visible sheet active; closing the workbook drops its config.
        [Fact]
        public void Older_properties_are_migrated_on_open_and_config_dropped_on_close()
        {
            var path = Path.Combine(Path.GetTempPath(), "Addin-older-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (var book = new XLWorkbook())
            {
                book.AddWorksheet("Home").Cell("B1").Value = "Test Client";
                book.DefinedNames.Add("Cl_Name", "Home!$B$1");
                book.AddWorksheet("Index").Cell("A1").Value = "SortId";
                book.CustomProperties.Add("BF_Document", "true");
                book.CustomProperties.Add("BF_Document_ID", "12");
                book.CustomProperties.Add("Starter_Version", "1.0.0.0");
                book.SaveAs(path);
            }

            using (var session = new AddinSession(path))
            {
                Assert.Equal(12, AppState.GetWorkbookConfig(session.Workbook).ProductNumber);
                Assert.Equal("Home", session.ActiveSheet);
                using (var saved = session.Saved())
                {
                    Assert.Equal(XLWorksheetVisibility.Hidden, saved.Worksheet("DALDENO_Properties").Visibility);
                    Assert.Equal("12", saved.DefinedNames.Single(n => n.Name == "BF_ProductNumber").Ranges.Single().FirstCell().GetString());
                }

                session.Workbook.Close(false);
                session.Settle();
                Assert.Null(AppState.RemoveWorkbookConfig(session.Workbook));
            }
        }

        // Login signs in through the browser and the licence server refuses; Logout ends the
        // session and forgets the user, keeping the email that prefills the next login form.
        [Fact]
        public void Backstage_login_ends_unlicensed_then_logout()
        {
            using (var session = new AddinSession(AddinSession.CreateWorkpaper(Guid.NewGuid())))
            {
                session.ShowBackstage();
                Assert.Equal("Not logged in", UsernameLabel(session));

                session.Click("Login");
                session.WaitForMessageBox();
                Assert.Equal(new[] { NotLicensed }, session.MessageBoxes);
                Assert.Equal("User not licensed", UsernameLabel(session));
                Assert.True(new Credential { Target = "SmartWorkpapersCredential" }.Exists());
                Assert.Equal("sam@example.com", AppState.LicensingService.LastLoggedInEmail);

                Assert.Null(session.Wait(AppState.LicensingService.Logout()));
                Assert.False(new Credential { Target = "SmartWorkpapersCredential" }.Exists());
                Assert.Equal("sam@example.com", AppState.LicensingService.LastLoggedInEmail);
                session.ShowBackstage();
                Assert.Equal("Not logged in", UsernameLabel(session));
            }
        }

        // The Cloud/Local switch rewrites useCloud in the add-in's settings file.
        [Fact]
        public void Connection_switch_rewrites_useCloud()
        {
            using (var session = new AddinSession(AddinSession.CreateWorkpaper(Guid.NewGuid())))
            {
                var group = session.Control<ADXBackstageRadioGroup>("adxBackstageRadioGroup_40e2817394f3449cb450d1ed9f81e58b");
                try
                {
                    group.RaiseChange(1);
                    session.Settle();
                    Assert.Contains("<add key=\"useCloud\" value=\"false\" />", File.ReadAllText(AppState.Settings.FilePath));
                    Assert.False(AppState.UseCloud);
                }
                finally
                {
                    group.RaiseChange(0);
                    session.Settle();
                }

                Assert.Contains("<add key=\"useCloud\" value=\"true\" />", File.ReadAllText(AppState.Settings.FilePath));
            }
        }

        // The status menu stops at the refused licence; after the check the status is sent to the
        // API, and the details update that follows asks for the licence again, so the refusal stops
        // it before the protection step.
        [Fact]
        public void Status_is_sent_then_details_update_is_refused()
        {
            var id = Guid.NewGuid();
            var stored = Path.Combine(_fixture.Server.DataFolder, "store", "workpapers", id + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(stored));
            File.WriteAllText(stored, "{\"Id\":\"" + id + "\"}");
            using (var session = new AddinSession(AddinSession.CreateWorkpaper(id)))
            {
                session.Click("Ready For Review");
                session.WaitForMessageBox();
                Assert.Equal(new[] { NotLicensed }, session.MessageBoxes);
                Assert.Null(JObject.Parse(File.ReadAllText(stored))["Status"]);

                var error = session.Wait(WorkpaperService.UpdateStatus(session.Workbook, WorkpaperStatus.ReadyForReview));

                Assert.Equal("Please login to an active account to perform this action.", error?.Message);
                Assert.Equal((int)WorkpaperStatus.ReadyForReview, (int)JObject.Parse(File.ReadAllText(stored))["Status"]);
            }
        }

        // A review format draws the range's outline in its colour.
        [Fact]
        public void Rework_format_outlines_the_selection_in_red()
        {
            using (var session = new AddinSession(AddinSession.CreateWorkpaper(Guid.NewGuid())))
            {
                session.Select("Bank!A3:B3");
                session.Click("Rework");

                using (var saved = session.Saved())
                {
                    var red = System.Drawing.Color.FromArgb(192, 0, 0).ToArgb();
                    var bank = saved.Worksheet("Bank");
                    Assert.Equal(red, bank.Cell("A3").Style.Border.LeftBorderColor.Color.ToArgb());
                    Assert.Equal(red, bank.Cell("B3").Style.Border.RightBorderColor.Color.ToArgb());
                    Assert.Equal(XLBorderStyleValues.Thin, bank.Cell("B3").Style.Border.TopBorder);
                    Assert.Equal(XLBorderStyleValues.None, bank.Cell("A3").Style.Border.RightBorder);
                }
            }
        }

        // Reset Workpaper clears the id once confirmed; Reset as Starter clears the client's
        // software login; Template Edit Mode toggles.
        [Fact]
        public void Reset_workpaper_and_reset_as_starter()
        {
            using (var session = new AddinSession(AddinSession.CreateWorkpaper(Guid.NewGuid())))
            {
                session.Answers.Enqueue(DialogResult.Yes);
                session.Click("Reset Workpaper");
                Assert.Equal(Guid.Empty, AppState.GetWorkbookConfig(session.Workbook).Id);

                session.Click("Reset as Starter");
                Assert.StartsWith("Successfully reset this workbook as a starter.", session.MessageBoxes.Last());
                using (var saved = session.Saved())
                {
                    Assert.True(saved.Worksheet("DALDENO_Properties").Cell("B1").IsEmpty());
                    Assert.True(saved.Worksheet("Home").Cell("B2").IsEmpty());
                    Assert.True(saved.Worksheet("Home").Cell("B3").IsEmpty());
                    Assert.True(saved.Worksheet("Home").IsProtected);
                }

                session.Click("Template Edit Mode");
                Assert.True(AppState.TemplateEditMode);
                session.Click("Template Edit Mode");
                Assert.False(AppState.TemplateEditMode);
            }
        }

        // Reset Template protects the template's one sheet and goes to its status cell.
        [Fact]
        public void Reset_template_protects_and_goes_to_status()
        {
            var path = Path.Combine(Path.GetTempPath(), "Addin-template-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("Template");
                sheet.Cell("B2").Value = "In Progress";
                sheet.DefinedNames.Add("Tm_Status", "Template!$B$2");
                book.SaveAs(path);
            }

            using (var session = new AddinSession(path))
            {
                session.Click("Reset Template");

                Assert.True(((Excel.Worksheet)session.Workbook.Worksheets[1]).ProtectContents);
                Assert.Equal("$B$2", session.Excel.ActiveCell.get_Address());
            }
        }

        // The formulas add-in is reloaded on the first window activation, and Repair Formulas
        // installs it again.
        [Fact]
        public void Formulas_addin_reloaded_on_first_activation_and_repaired()
        {
            using (var session = new AddinSession(AddinSession.CreateWorkpaper(Guid.NewGuid()), "Workpapers.Next.Formulas.xll"))
            {
                var addIn = session.Excel.AddIns.get_Item("GalsaLia Smart Workpapers Formulas");
                Assert.True(addIn.Installed);

                addIn.Installed = false;
                session.Click("Repair Formulas");
                Assert.True(addIn.Installed);
            }
        }

        // Ctrl+Shift+Z goes to Index; Ctrl+Shift+V and the cell menu paste the copied SmartLink.
        [Fact]
        public void Shortcuts_go_to_index_and_paste_smartlinks()
        {
            using (var session = new AddinSession(AddinSession.CreateWorkpaper(Guid.NewGuid())))
            {
                session.Select("Bank!A1");
                session.Shortcut("Ctrl+Shift+Z");
                Assert.Equal("Index", session.ActiveSheet);

                Clipboard.SetText("<a href=\"https://docs.example/bank.pdf\">Bank statement</a>");
                session.Select("Bank!C1");
                session.Shortcut("Ctrl+Shift+V");
                session.Select("Bank!C2");
                session.Click("Paste SmartLink");

                using (var saved = session.Saved())
                {
                    Assert.Equal("https://docs.example/bank.pdf", saved.Worksheet("Bank").Cell("C1").GetHyperlink().ExternalAddress.ToString());
                    Assert.Equal("Bank statement", saved.Worksheet("Bank").Cell("C2").GetHyperlink().Tooltip);
                }
            }
        }

        // Behind the licence, the index gets a row for each template of its product, in the
        // template's section.
        [Fact]
        public void Generate_index_lists_the_products_templates()
        {
            var templateId = Guid.NewGuid();
            var templates = Path.Combine(_fixture.Server.DataFolder, "templates");
            Directory.CreateDirectory(templates);
            File.WriteAllText(Path.Combine(templates, "catalogue.json"),
                $"[{{\"Id\":\"{templateId}\",\"Title\":\"Bank Reconciliation\",\"ShortName\":\"Bank Rec\",\"Reference\":\"A1\",\"ProductNumber\":12," +
                $"\"Section\":{{\"Id\":\"{Guid.NewGuid()}\",\"Name\":\"A\",\"Reference\":\"A\"}},\"IsActive\":true}}]");
            _fixture.SignIn();
            using (var session = new AddinSession(AddinSession.CreateWorkpaper(Guid.NewGuid(), "3.0.0.0")))
            {
                AppState.ResetWorksheetRepository();
                Assert.Null(session.Wait(AppState.WorksheetRepository.LoadAvailableWorksheetsAsync(AppState.TemplatesHouse)));

                new GenerateIndexUtility().GenerateIndex();

                using (var saved = session.Saved())
                {
                    var row = saved.Worksheet("Index").RowsUsed().Single(r => r.Cell(7).GetString() == templateId.ToString());
                    Assert.Equal(nameof(WorkpaperType.UndownloadedTemplate), row.Cell(6).GetString());
                    Assert.Equal("AddA", row.Cell(5).GetString());
                }

                Assert.Throws<ArgumentException>(() => new GenerateIndexUtility().GenerateIndex());
            }
        }

        // From the ribbon each signs in, is refused a licence and changes nothing.
        [Theory]
        [InlineData("Generate Index")]
        [InlineData("Add Reconciliation Field")]
        [InlineData("Reference Formula")]
        public void Licensed_tools_stop_at_the_refused_licence(string button)
        {
            using (var session = new AddinSession(AddinSession.CreateWorkpaper(Guid.NewGuid())))
            {
                var names = session.Workbook.Names.Count;
                session.Select("Index!A2");
                session.Excel.InputBoxAnswers.Enqueue("Cash");
                session.Click(button);
                session.WaitForMessageBox();

                Assert.Equal(new[] { NotLicensed }, session.MessageBoxes);
                Assert.Equal(names, session.Workbook.Names.Count);
                Assert.Equal(1, session.Excel.InputBoxAnswers.Count);
            }
        }
    }
}
