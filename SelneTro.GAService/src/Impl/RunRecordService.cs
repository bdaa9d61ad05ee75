using SelneTro.Common.Utls;
using SelneTro.GAService.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Diagnostics;
using System.IO;

namespace SelneTro.GAService.Impl
{
    /// <summary>
    /// Appends one line per run (start time and start-up duration) to run.txt in the log folder.
    /// </summary>
    public class RunRecordService : IRunRecordService
    {
        private readonly ILog _logger;
        private readonly Stopwatch _watch = new Stopwatch();
        private DateTime _startTime;

        public RunRecordService(ILog logger)
        {
            _logger = logger;
        }

        public void RecordRunStart()
        {
            // Local time, which is the form written to run.txt.
            _startTime = DateTime.Now;
            _watch.Restart();
        }

        public void RecordRunEnd()
        {
            // The duration runs from the last RecordRunStart. Without a start call, the stopwatch
            // reads 0 ms.
            _watch.Stop();
            try
            {
                // One tab-separated line per run, e.g. "<time>\tstartup 1532 ms". A write failure
                // is logged, not thrown.
                File.AppendAllText(Path.Combine(PathUtils.LogPath, "run.txt"),
                    $"{_startTime:yyyy-MM-dd HH:mm:ss}\tstartup {_watch.ElapsedMilliseconds} ms{Environment.NewLine}");
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, "record run fail.", ex);
            }
        }
    }
}
