/*
 * Stores, lists and renders FastReport report templates through the unit of work's
 * FastReportReportsitory. Upload and listing check the session user's roles. Rendering checks
 * roles decoded from a JWT that arrives in the request instead. Rendering finds the report by GUID
 * and loads its stored bytes into a WebReport, then attaches a SQL Server connection built from
 * the decrypted configured connection string. For the process-list report it also applies search
 * parameters, then it watermarks the first page and prepares the report. The prepared report is
 * then either returned or mailed as a PDF, and every outcome is wrapped in a ResultItem carrying
 * an HTTP status code.
 */
using System.Collections;
using System.Drawing;
using System.Net;
using System.Text;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Common.Items.FastReport.RequestItem;
using ZALMEZO.Data;
using ZALMEZO.Data.Constants;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Interfaces.Base;
using ZALMEZO.Services.Services.Base;
using FastReport;
using FastReport.Data;
using FastReport.Export.Email;
using FastReport.Utils;
using FastReport.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace ZALMEZO.Services.Services;

/// <summary>
/// The _unitofwork member used throughout is not declared in this class, so it comes from
/// ServiceBase, whose constructor receives the unit of work.
/// </summary>
public class ReportService : ServiceBase, IReportService<ResultItem>, IServiceBase
{
    /// <summary>
    /// Used only when a report is emailed, to read the stored notification (mail server) settings.
    /// </summary>
    private readonly ISettingsService<t_SettingsDto> settingsService;
    /// <summary>
    /// Supplies the encrypted "DbConnectionString" that rendered reports query through.
    /// </summary>
    public IConfiguration config;

    public ReportService(IUnitOfWork unitOfWork, IEDMMapper mapper, IConfiguration config, ISettingsService<t_SettingsDto> settingsService)
        : base(unitOfWork, mapper)
    {
        this.settingsService = settingsService;
        this.config = config;
    }

    /// <summary>
    /// Accepts an uploaded .frx template and stores it under a new GUID when it passes every check
    /// below.
    /// </summary>
    public async Task<ResultItem> AddReportAsync(IFormFile fromFile)
    {
        // Only users holding the report operator or administrator role may upload; anyone else
        // gets Unauthorized before the file is read.
        if (!SessionHelper.User.Roles!.Any(a => a.RoleGuid == ScopeConstants.RoleReportOperators || a.RoleGuid == ScopeConstants.RoleAdministrators))
        {
            return new ResultItem(false, null, MessageConstants.RoleClaimError, HttpStatusCode.Unauthorized, "-1");
        }

        try
        {
            var fileName = Path.GetFileName(fromFile.FileName);
            // The report name is the file name without its extension, so "Sales.frx" is stored as
            // "Sales".
            fileName = fileName.GetFileNameWithoutExtension();

            // Each check below can only turn this flag off, and whichever check fails, the same
            // message is returned.
            var kontrol = true;
            if (fromFile.ContentType.ToLowerEng() != "application/octet-stream".ToLowerEng()) kontrol = false;
            // Files of 10 bytes or fewer are rejected.
            if (fromFile.Length <= 10) kontrol = false;
            if (fromFile.FileName.GetExtension().ToLowerEng() != ".frx") kontrol = false;
            // Names are compared in lower case, so "Sales" and "SALES" clash and the second upload
            // is refused.
            var rResult = await _unitofwork.FastReportReportsitory.GetAllReportLookup(a => a.ReportName.ToLowerEng() == fileName.ToLowerEng());
            var oResult = rResult.Data as List<t_ReportLookup>;
            if (oResult != null && oResult.Count > 0) kontrol = false;

            if (!kontrol) return await Task.FromResult(new ResultItem(false, null, fileName + " " + MessageConstants.AlreadyReportCalled, HttpStatusCode.BadRequest, "-1"));

            byte[] bFileByteArray;
            using (var ms = new MemoryStream())
            {
                // The whole upload is buffered so the same bytes can be inspected as text and then
                // stored.
                fromFile.CopyTo(ms);
                bFileByteArray = ms.ToArray();
            }

            // The bytes are read as ASCII text and passed with three FastReport element names to
            // HasContains; a false result rejects the file as the wrong format.
            if (!Encoding.ASCII.GetString(bFileByteArray).HasContains("ReportPage", "GroupHeaderBand", "TextObject")) return await Task.FromResult(new ResultItem(false, null, MessageConstants.NotUploadFormat, HttpStatusCode.BadRequest, "-1"));

            // The fresh ReportGuid is the key that ShowReportByGuid later looks the template up
            // by.
            var dto = new t_FReportDto
            {
                ReportName = fileName,
                ReportByte = bFileByteArray,
                OrderNum = 1,
                ReportGuid = Guid.NewGuid()
            };

            var result = await _unitofwork.FastReportReportsitory.AddReport(dto);
            return result.IsOk ? new ResultItem(true, null, MessageConstants.UploadSuccessful, HttpStatusCode.OK, "") : new ResultItem(false, null, MessageConstants.NotUploadFormat, HttpStatusCode.BadRequest, "-1");
        }
        catch (Exception ex)
        {
            // Any exception during the checks or the insert returns BadRequest with the exception
            // text appended to the message.
            return new ResultItem(false, null, MessageConstants.NotUploadFormat + " " + ex, HttpStatusCode.BadRequest, "-1");
        }
    }

    /// <summary>
    /// Uses the same role gate as upload, then passes a null filter to the lookup and returns its
    /// result unchanged.
    /// </summary>
    public async Task<ResultItem> GetAllReportLookup()
    {
        if (!SessionHelper.User.Roles!.Any(a => a.RoleGuid == ScopeConstants.RoleReportOperators || a.RoleGuid == ScopeConstants.RoleAdministrators))
        {
            return new ResultItem(false, null, MessageConstants.RoleClaimError, HttpStatusCode.Unauthorized, "-1");
        }

        var result = await _unitofwork.FastReportReportsitory.GetAllReportLookup(null);
        return result;
    }

    public async Task<ResultItem> ShowReportByGuid(FRRequestItem request)
    {
        try
        {
            // The token's signature is checked with the key and algorithm the web API signs with.
            new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ValidateToken(request.Token, new Microsoft.IdentityModel.Tokens.TokenValidationParameters
            {
                IssuerSigningKey = new Microsoft.IdentityModel.Tokens.SymmetricSecurityKey(JwtSettingsConstants.Secret.ToByteArray()),
                ValidAlgorithms = new[] { Microsoft.IdentityModel.Tokens.SecurityAlgorithms.HmacSha256 },
                ValidateIssuer = false,
                ValidateAudience = false,
                ValidateLifetime = false
            }, out var validatedToken);
            // Lifetime validation is switched off in the parameters above, so expiry is checked
            // here by comparing ValidTo with the current UTC time.
            var token = (System.IdentityModel.Tokens.Jwt.JwtSecurityToken)validatedToken;
            if (token.ValidTo < DateTime.UtcNow) return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");

            // The unique_name claim carries a JSON LoginUserGroupItem; if the claim is missing,
            // the dereference throws and the outer catch answers ReportNotFound.
            var userName = token.Claims.FirstOrDefault(c => c.Type == "unique_name")!.Value;

            var logindto = Singleton<JsonHelper>.Instance.DeserizalizeObject<LoginUserGroupItem>(userName);
            // The watermark shows the UserPrincipalName, falling back to SamAccountName when it is
            // empty.
            var userDisplayName = logindto.User.UserPrincipalName.IsNullOrEmpty() ? logindto.User?.SamAccountName : logindto.User?.UserPrincipalName;

            // Roles here come from the token, not from the session.
            if (!logindto.Roles!.Any(a => a.RoleGuid == ScopeConstants.RoleReportOperators || a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                return new ResultItem(false, null, MessageConstants.RoleClaimError, HttpStatusCode.Unauthorized, "-1");
            }

            // An unknown GUID yields no lookup rows and a ReportNotFound response.
            var rGuid = request.Guid.ToGuid();
            var rResult = await _unitofwork.FastReportReportsitory.GetAllReportLookup(a => a.ReportGuid.Equals(rGuid));
            var oRow = rResult.Data as List<t_ReportLookup>;
            if ((oRow == null || oRow.Count == 0))
            {
                return new ResultItem(false, null, MessageConstants.ReportNotFound, HttpStatusCode.BadRequest, "-1");
            }

            // Template bytes are fetched with the GUID of the row just found.
            var data = await _unitofwork.FastReportReportsitory.GetReportFileByGuid(oRow!.FirstOrDefault()!.ReportGuid);
            var byteArray = (t_ReportFiles)data.Data!;

            var fileName = oRow?.FirstOrDefault()?.ReportName;

            var ms = new MemoryStream(byteArray.ReportByte);

            #region ConnecitonStringFastReportServerSide

            // The SQL Server connection type is registered with FastReport before the template is
            // loaded.
            RegisteredObjects.AddConnection(typeof(MsSqlDataConnection));
            var report = new WebReport();
            report.Report.Load(ms);
            var conn = new MsSqlDataConnection();
            // The configured connection string is stored encrypted and is decrypted with
            // EncryptionKey.
            var connectionString = config.GetConnectionString("DbConnectionString")!.ToDecrypt(GuidConstants.EncryptionKey);

            conn.ConnectionString = connectionString;

            // Builds the connection's table data sources before the connection is added to the
            // report dictionary.
            conn.CreateAllTables();
            report.Report.Dictionary.Connections.Add(conn);
            // Index 0 is the first connection in the dictionary, which may be one the template
            // already carried; setting it here makes that one use the configured database as well.
            report.Report.Dictionary.Connections[0].ConnectionString = connectionString;

            // Exports are named after the report plus the current local time, passed through
            // ToFixFileName.
            report.Report.FileName = (oRow?.FirstOrDefault()?.ReportName + " " + DateTime.Now).Trim().ToFixFileName();

            #endregion ConnecitonStringFastReportServerSide

            // Only the process-list report takes search values, deserialized from request.Json.
            if (rGuid == FastReportConstants.ProccessList)
            {
                var ListRequest = Singleton<JsonHelper>.Instance.DeserizalizeObject<FRRequestProccessReportSearchItem>(request.Json);
                // Each list becomes comma-separated text, e.g. ["a","b"] gives "a,b"; an empty
                // list gives "", which is turned into DBNull below.
                var ownerUserString = string.Join(",", ListRequest.ProccessOwnerUsers);
                var deviceOwnerString = string.Join(",", ListRequest.DeviceOwnerList);
                var deviceListString = string.Join(",", ListRequest.DeviceList);
                var proccessListString = string.Join(",", ListRequest.ProccessList);

                var startDateString = ListRequest.StartDate.ToString();
                var endDateString = ListRequest.EndDate.ToString();
                // When a date's text form is empty or whitespace, the range defaults to the seven
                // days ending now.
                if (string.IsNullOrEmpty(endDateString) || string.IsNullOrWhiteSpace(endDateString))
                {
                    endDateString = DateTime.Now.ToString();
                }
                if (string.IsNullOrEmpty(startDateString) || string.IsNullOrWhiteSpace(startDateString))
                {
                    startDateString = DateTime.Now.AddDays(-7).ToString();
                }

                // Empty filter strings are passed as DBNull.Value rather than as an empty string.
                report.Report.SetParameterValue("transactionOwner", ownerUserString == string.Empty ? DBNull.Value : ownerUserString);
                report.Report.SetParameterValue("deviceOwner", deviceOwnerString == string.Empty ? DBNull.Value : deviceOwnerString);
                report.Report.SetParameterValue("deviceName", deviceListString == string.Empty ? DBNull.Value : deviceListString);
                report.Report.SetParameterValue("ProcessType", proccessListString == string.Empty ? DBNull.Value : proccessListString);
                report.Report.SetParameterValue("proccessStartDate", startDateString);
                report.Report.SetParameterValue("proccessEndDate", endDateString);
            }

            // Pages is copied into an ArrayList to index its first entry; if that entry is not a
            // ReportPage the cast throws and the outer catch answers ReportNotFound.
            var reportPage = (ReportPage)new ArrayList(report.Report.Pages)[0]!;
            reportPage.Watermark.Enabled = true;
            reportPage.Watermark.Text = userDisplayName;
            // Prepare runs after the parameters and watermark are set, so both appear in the
            // prepared output that is displayed or mailed.
            report.Report.Prepare();
            report.Toolbar = new ToolbarSettings()
            {
                Color = Color.FromArgb(11, 94, 172),
                ShowOnDialogPage = true,
                Show = true,
                ShowBottomToolbar = true,
                ShowZoomButton = false,
                PrintInPdf = true,
                ContentPosition = FastReport.Web.ContentPositions.Center,
                PrintInHtml = false,
                IconColor = IconColors.Black,
                Position = Positions.Top,
                Exports = new ExportMenuSettings
                {
                    ExportTypes = Exports.Pdf | Exports.Excel2007 | Exports.Word2007,
                    EnableSettings = true
                }
            };
            // A non-empty Email makes the method mail a PDF instead of returning the report.
            if (!request.Email.IsNullOrEmpty())
            {
                try
                {
                    // Missing or failed notification settings stop the send with a message asking
                    // the user to check them.
                    var ns = await this.settingsService.GetBySettingCrypted(GuidConstants.NotificationSettingGuid, false, false);
                    if (ns.Data is null || !ns.IsOk)
                    {
                        return new ResultItem(false, null, MessageConstants.PleaseCheckYourNotificationSettings, HttpStatusCode.BadRequest, "-1");
                    }

                    try
                    {
                        var result = (t_Settings)(ns.Data!);
                        var notificationSettings = Singleton<JsonHelper>.Instance.DeserizalizeObject<NotificationSettingsItem>(result.JSON);
                        var mailer = new EmailExport();
                        mailer.Account.Host = notificationSettings.ServerName;
                        mailer.Account.EnableSSL = notificationSettings.TlsSwitch;
                        mailer.Account.Port = notificationSettings.Port;
                        mailer.Account.UserName = notificationSettings.UserEmail;
                        mailer.Account.Password = notificationSettings.UserPassword;
                        // When AuthRadioButton is set, mail is sent from the login account;
                        // otherwise it is sent from the FromTo address.
                        if (notificationSettings.AuthRadioButton)
                        {
                            mailer.Account.Address = notificationSettings.UserEmail;
                        }
                        else
                        {
                            mailer.Account.Address = notificationSettings.FromTo;
                        }
                        // Subject and attachment name both take the first looked-up report's name
                        // plus the current local time.
                        mailer.Subject = ((rResult.Data as List<t_ReportLookup>)!.FirstOrDefault()?.ReportName + " " + DateTime.Now.ToString()).Trim();
                        mailer.Address = request.Email;
                        var sb = new StringBuilder();
                        sb.AppendLine("D2M - " + fileName);
                        sb.AppendLine();
                        sb.AppendLine(MessageConstants.EmailBodyMessage);
                        sb.AppendLine();
                        sb.AppendLine(DateTime.Now.ToString() + " " + SessionHelper.User.User.UserPrincipalName);
                        mailer.MessageBody = sb.ToString();
                        var pdfReport = new FastReport.Export.Pdf.PDFExport();
                        mailer.NameAttachmentFile = ((rResult.Data as List<t_ReportLookup>)!.FirstOrDefault()?.ReportName + " " + DateTime.Now.ToString()).Trim().ToFixFileName();
                        mailer.Export = pdfReport;
                        // The prepared report is exported through the PDF exporter and sent as the
                        // attachment.
                        mailer.SendEmail(report.Report);
                        return new ResultItem(true, null, MessageConstants.Success, HttpStatusCode.OK, "");
                    }
                    catch (Exception ex)
                    {
                        // Null references and SMTP errors point the user at the notification
                        // settings; any other send failure points at the recipient address.
                        if (ex is NullReferenceException || ex is System.Net.Mail.SmtpException)
                        {
                            return new ResultItem(false, null, MessageConstants.PleaseCheckYourNotificationSettings, HttpStatusCode.BadRequest, "-1");
                        }
                        else
                        {
                            return new ResultItem(false, null, MessageConstants.CheckMailAdress, HttpStatusCode.BadRequest, "-1");
                        }
                    }
                }
                catch (Exception)
                {
                    // The inner catch handles everything from deserializing the settings onward,
                    // so this catch only sees failures in the settings lookup or its checks.
                    return new ResultItem(false, null, MessageConstants.CorruptionDetectedInDb, HttpStatusCode.BadRequest, "-1");
                }
            }
            else
            {
                // Without an email the prepared WebReport is returned in Data for the caller to
                // render.
                return new ResultItem(true, report, MessageConstants.Success, HttpStatusCode.OK, "");
            }
        }
        catch (Exception)
        {
            // Any other failure, including token validation errors, is reported as ReportNotFound.
            return new ResultItem(false, null, MessageConstants.ReportNotFound, HttpStatusCode.BadRequest, "-1");
        }
    }

    /// <summary>
    /// Returns search options only for the process-list report; every other GUID gets
    /// ReportNotFound with BadGateway.
    /// </summary>
    public async Task<ResultItem> GetReportParametersByGuid(string reportGuid)
    {
        try
        {
            if (!SessionHelper.User.Roles!.Any(a => a.RoleGuid == ScopeConstants.RoleReportOperators || a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                return new ResultItem(false, null, MessageConstants.RoleClaimError, HttpStatusCode.Unauthorized, "-1");
            }

            var rGuid = ((string)reportGuid).ToGuid();
            // Only a string accepted by IsValidGuid(true) is compared with the process-list GUID.
            if (reportGuid.IsValidGuid(true))
            {
                if (rGuid == FastReportConstants.ProccessList)
                {
                    return await this._unitofwork.FastReportReportsitory.GetProccessSearchItem();
                }

                return new ResultItem(false, null, MessageConstants.ReportNotFound, HttpStatusCode.BadGateway, "-1");
            }
            else
            {
                return new ResultItem(false, null, MessageConstants.ReportNotFound, HttpStatusCode.BadGateway, "-1");
            }
        }
        catch (Exception ex)
        {
            // Unexpected errors return 500 with the exception text and stack trace in the message.
            return new ResultItem(false, null, ex.ToString() + " " + ex.StackTrace, HttpStatusCode.InternalServerError, "-1");
        }
    }
}
