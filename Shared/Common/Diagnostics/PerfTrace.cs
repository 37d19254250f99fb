using System.Diagnostics;

namespace Shared.Common.Diagnostics
{
    /// <summary>Times one operation: named marks record the elapsed time since the trace started.</summary>
    public class PerfTrace
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private readonly DateTime _startedAtUtc = DateTime.UtcNow;
        private readonly List<PerfTraceMark> _marks = [];

        public PerfTrace(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Mark(string label)
        {
            _marks.Add(new PerfTraceMark { Label = label, ElapsedMilliseconds = _stopwatch.Elapsed.TotalMilliseconds });
        }

        /// <summary>Stops the clock and returns the trace (marks in the order they were made).</summary>
        public PerfTraceResult Finish()
        {
            _stopwatch.Stop();
            return new PerfTraceResult
            {
                Name = Name,
                StartedAtUtc = _startedAtUtc,
                TotalMilliseconds = _stopwatch.Elapsed.TotalMilliseconds,
                Marks = [.. _marks],
            };
        }

        public class PerfTraceMark
        {
            public string Label { get; set; } = string.Empty;

            /// <summary>Time since the trace started.</summary>
            public double ElapsedMilliseconds { get; set; }
        }

        public class PerfTraceResult
        {
            public string Name { get; set; } = string.Empty;

            public DateTime StartedAtUtc { get; set; }

            public double TotalMilliseconds { get; set; }

            public List<PerfTraceMark> Marks { get; set; } = [];
        }
    }
}
