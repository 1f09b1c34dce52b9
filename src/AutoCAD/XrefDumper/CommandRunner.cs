/*
 * Runs an external command line as a hidden child process and streams its standard output back as
 * an asynchronous sequence of lines. RunAsync splits the command into executable and arguments,
 * starts the process, and feeds each output line from the process's event thread into a blocking
 * collection, while standard error is only logged. The returned Enumerable drains that collection,
 * then waits for the process to end and raises an error on a nonzero exit code. The process starts
 * inside RunAsync, before enumeration begins, so output piles up in the collection until someone
 * reads it.
 */
using Microsoft.Extensions.Logging;

using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace AutoCAD.XrefDumper;
internal partial class CommandRunner(ILogger<CommandRunner> logger) : IParseCommandOutput
{
    /// <summary>
    /// The executable is either a double-quoted run or the first run of non-space characters, and
    /// args keeps the rest verbatim, leading space included: `"C:\Tools\x.exe" -a b` gives fileName
    /// `"C:\Tools\x.exe"` and args ` -a b`, while an empty command or one starting with a space
    /// does not match.
    /// </summary>
    [GeneratedRegex("^(?<fileName>\"[^\"]+\"|[^ ]+)(?<args>.*)$")]
    private static partial Regex Pattern();

    public IAsyncEnumerable<string> RunAsync(string command, CancellationToken cancellationToken)
    {

        var worker = new Process();
        var (fileName, args, encoding) = SplitCommand(command);
        worker.StartInfo.FileName = fileName;
        worker.StartInfo.Arguments = args;
        worker.StartInfo.RedirectStandardOutput = true;
        worker.StartInfo.RedirectStandardError = true;
        worker.StartInfo.StandardOutputEncoding = encoding;
        worker.StartInfo.StandardErrorEncoding = encoding;
        worker.StartInfo.UseShellExecute = false;
        worker.StartInfo.CreateNoWindow = true;
        worker.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        // The unbounded collection hands lines from the output event thread to the consumer.
        var outputs = new BlockingCollection<string>();

        worker.OutputDataReceived += (sender, e) =>
        {
            // A null line marks the end of standard output, and completing the collection is what
            // lets the consumer's loop finish.
            if (e.Data == null)
            {
                outputs.CompleteAdding();
                return;
            }
            logger.LogTrace($"Received output '{e.Data}' from {worker.Id}");
            outputs.Add(e.Data);
        };
        worker.ErrorDataReceived += (sender, e) =>
        {
            if (e.Data != null)
            {
                logger.LogTrace($"Received error '{e.Data}' from {worker.Id}");
            }
        };
        if (!worker.Start())
        {
            throw new InvalidProgramException("Unable to start " + worker.StartInfo.FileName);
        }
        logger.LogTrace($"Started ProcessId={worker.Id}, FileName={fileName}, arguments={args}, encoding={encoding.EncodingName}");
        // Asynchronous reading can begin only after Start, and no output events fire before it.
        worker.BeginOutputReadLine();
        worker.BeginErrorReadLine();

        return new Enumerable(worker, outputs, cancellationToken);
    }

    private (string FileName, string Arguments, Encoding Encoding) SplitCommand(string command)
    {
        var match = Pattern().Match(command);
        if (!match.Success)
        {
            throw new ArgumentException("Cannot parse command line `" + command + "`", nameof(command));
        }
        // Quotes are stripped from the executable only, and the encoding is always UTF-8.
        string fileName = match.Groups["fileName"].Value.Replace("\"", string.Empty);
        string arguments = match.Groups["args"].Value;
        return (FileName: fileName, Arguments: arguments, Encoding: Encoding.UTF8);
    }
    class Enumerable(Process worker, BlockingCollection<string> outputs, CancellationToken runToken) : IAsyncEnumerable<string>
    {
        public async IAsyncEnumerator<string> GetAsyncEnumerator(CancellationToken cancellationToken = default)
        {
            // The token given to RunAsync and the enumerator's own both cancel.
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(runToken, cancellationToken);
            cancellationToken = linked.Token;
            try
            {
                // The exit wait starts before draining and is awaited only after the output ends,
                // and cancellation of either token ends the loop with an exception that reaches
                // the finally block.
                var exitWaiter = worker.WaitForExitAsync(cancellationToken);
                foreach (string current in outputs.GetConsumingEnumerable(cancellationToken))
                {
                    yield return current;
                }
                await exitWaiter;
                // A nonzero exit code surfaces only after every line has been yielded, so the
                // consumer sees all the output before the failure.
                if (worker.ExitCode != 0)
                {
                    throw new InvalidOperationException($"Process {worker.Id} exited with code {worker.ExitCode}");
                }
            }
            finally
            {
                // A tool still running when the consumer stops early or cancels is stopped, and
                // its output drained, before the process is released.
                if (!worker.HasExited)
                {
                    // Passing true kills the whole process tree, not just the direct child.
                    worker.Kill(true);
                    worker.WaitForExit();
                }
                worker.Dispose();
            }
        }
    }
}
