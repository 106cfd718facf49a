/*
 * Runs printing against the demo state and sends e-mail with SMTP.SendAsync to a small in-process
 * server on loopback. The printer tests scan through TransferHandler, select the first listed
 * printer and driver, then print. The e-mail tests bind a TcpListener to port 0 to get a free
 * port.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Scan.Helpers;
using Scan.PropertyInterface.PropertyTypes;
using Scan.Settings;
using TELSALIA.Logic.IO.Email;

namespace Scan.Tests;

public class PrinterEmailTests : IClassFixture<UserDataFolder>, IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("printeremail").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public async Task DemoPrinterIsSelectedAndPrintsTheImage()
    {
        using var state = await DemoState.Start(root);
        var handler = new TransferHandler(state);
        Assert.True((await handler.Scan()).IsOK());
        await state.Printer.UpdateIfNecessary();
        var printers = state.Printer.Printers!;
        // SelectPrinter needs the printer and driver lists that UpdateIfNecessary filled in. Index
        // 0 of each list is used.
        await PrinterHelper.SelectPrinter(printers.Hardcoded[0], state.Printer.DriverNames!.Hardcoded[0], state, state.GuiContext);
        Assert.Equal(printers.Hardcoded[0], state.Printer.PrinterName!.Hardcoded);
        Assert.True(state.Printer.IsPrinterReady);

        // The copies setting reaches the printer property through Print.
        state.Settings.Printer.Copies = 2;
        Assert.True((await handler.Print()).IsOK());
        Assert.Equal(2, await state.Printer.Copies.Get());
        var job = await state.Printer.JobName.Get();
        // The job name joins the first saved file name with the product name. A file of that name
        // plus ".tif" is left in the temp path.
        Assert.Equal($"Scan 001.tif - {InstallSettings.Product}", job);
        Assert.True(File.Exists(Path.Combine(PathHelper.TempPath(), job + ".tif")));
        Assert.Equal(state.Data.GetDataSize(), state.Data.GetLastSavedImageSize());
    }

    [Fact]
    public async Task IgnoredValuesAreLeftOutOfTheEnumeration()
    {
        using var state = await DemoState.Start(root);
        var all = await state.Printer.Printer.GetEnumeration();
        // The first printer is passed as a value to ignore, so it is left out of both the
        // hard-coded and the localized lists.
        var printers = new EnumerationProperty<string>(state.Task, state.Events, state.Printer.Printer.Tag, [all.Hardcoded[0]]);

        Assert.True(await printers.UpdateEnumeration());
        Assert.DoesNotContain(all.Hardcoded[0], (await printers.GetEnumeration()).Hardcoded);
        Assert.Equal(all.Hardcoded.Count - 1, (await printers.GetEnumeration()).Localized.Count);
        // The first update reports a change; a second update with nothing new reports none.
        Assert.False(await printers.UpdateEnumeration());
        Assert.Equal("", (await printers.Get()).Localized);
    }

    [Fact]
    public async Task EmailArrivesWithSubjectAndAttachment()
    {
        var attachment = Path.Combine(root, "Scan 001.tif");
        File.WriteAllBytes(attachment, [1, 2, 3]);
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            // The server task starts before the send so it is already accepting, and it is awaited
            // only afterwards. Both waits are bounded at 20 seconds.
            var server = ReceiveOneMail(listener);
            var sent = await SMTP.SendAsync(Setup(((IPEndPoint)listener.LocalEndpoint).Port, attachment), new CancellationTokenSource(TimeSpan.FromSeconds(20)).Token);

            Assert.True(sent.Success, sent.Message);
            var mail = await server.WaitAsync(TimeSpan.FromSeconds(20));
            Assert.Contains("Subject: Scan 001", mail);
            Assert.Contains("Scan 001.tif", mail);
            Assert.Contains("To: someone@example.com", mail);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public async Task EmailToAServerThatIsNotThereFails()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Stopping the listener frees the port, so the connection is refused and the send must
        // fail with a message.
        listener.Stop();

        var sent = await SMTP.SendAsync(Setup(port, Path.Combine(root, "missing.tif")), new CancellationTokenSource(TimeSpan.FromSeconds(20)).Token);
        Assert.False(sent.Success);
        Assert.NotEmpty(sent.Message);
    }

    // As EmailHelper.Send builds it from the SMTP and e-mail settings.
    private static SMTP.Setup Setup(int port, string attachment)
    {
        // Username and Password are not set, so their defaults are passed on as they are.
        var smtp = new SmtpSettings { Server = "127.0.0.1", Port = port, UseSsl = false, FromAddress = "scanner@example.com", FromName = "Scanner" };
        var email = new EmailSettings { ToAddress = "someone@example.com", Subject = "Scan 001", Message = "The scan." };
        return new SMTP.Setup
        {
            Host = smtp.Server, Port = smtp.Port, User = smtp.Username, Password = smtp.Password, SSL = smtp.UseSsl,
            FromAddress = smtp.FromAddress, FromName = smtp.FromName,
            To = [email.ToAddress], Subject = email.Subject, Body = email.Message, Attachments = [attachment],
        };
    }

    // A minimal SMTP server: accepts one session and returns the message text that DATA carried.
    private static async Task<string> ReceiveOneMail(TcpListener listener)
    {
        using var client = await listener.AcceptTcpClientAsync();
        using var stream = client.GetStream();
        using var reader = new StreamReader(stream, Encoding.ASCII);
        // SMTP lines end in CRLF. AutoFlush sends each reply at once, because the client waits for
        // it before sending its next command.
        using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
        var mail = new StringBuilder();
        // The 220 greeting must come first; the client sends nothing until it arrives.
        await writer.WriteLineAsync("220 localhost");
        for (string? line; (line = await reader.ReadLineAsync()) != null;)
        {
            // Commands are matched on their first word, case-insensitively. Every command other
            // than DATA and QUIT gets 250.
            var verb = line.Split(' ')[0].ToUpperInvariant();
            if (verb == "DATA")
            {
                await writer.WriteLineAsync("354 end with .");
                // Message lines are collected until the lone "." terminator or the end of the
                // stream.
                for (string? data; (data = await reader.ReadLineAsync()) is not (null or ".");)
                    mail.AppendLine(data);
                await writer.WriteLineAsync("250 queued");
            }
            else if (verb == "QUIT")
            {
                await writer.WriteLineAsync("221 bye");
                break;
            }
            else
                await writer.WriteLineAsync("250 ok");
        }
        // Only the DATA text is returned, so the tests search it for headers and the attachment
        // name.
        return mail.ToString();
    }
}
