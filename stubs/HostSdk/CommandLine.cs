// Stand-in for the host CAD program's command line: prompts on standard output, answers read one
// line at a time from standard input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Input
{
    /// <summary>
    /// This stub defines only the three results that the callers use, while Rhino's GetResult has
    /// many more, such as Point, Number and Object.
    /// </summary>
    public enum GetResult { Cancel, Nothing, Option }
}

namespace Rhino.Input.Custom
{
    public class OptionToggle
    {
        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            OffValue = offValue;
            OnValue = onValue;
        }
        public bool CurrentValue { get; set; }
        public string OffValue { get; }
        public string OnValue { get; }
        public override string ToString() => CurrentValue ? OnValue : OffValue;
    }

    public class GetOption
    {
        readonly List<(string Name, OptionToggle Toggle)> m_options = new List<(string, OptionToggle)>();
        string m_prompt = "";
        bool m_acceptNothing;

        public void SetCommandPrompt(string prompt) => m_prompt = prompt;
        public void AcceptNothing(bool enable) => m_acceptNothing = enable;
        public void ClearCommandOptions() => m_options.Clear();

        public int AddOptionToggle(string englishName, ref OptionToggle toggle)
        {
            m_options.Add((englishName, toggle));
            return m_options.Count;
        }

        /// <summary>
        /// Reads one answer: an option's name toggles it, an empty line is nothing, Esc or the end
        /// of input cancels.
        /// </summary>
        public GetResult Get()
        {
            while (true)
            {
                Console.WriteLine($"{m_prompt} ( {string.Join("  ", m_options.Select(o => $"{o.Name}={o.Toggle}"))} ):");
                var line = Console.In.ReadLine()?.Trim();
                if (line == null || line.Equals("Esc", StringComparison.OrdinalIgnoreCase))
                    return GetResult.Cancel;
                if (line.Length == 0 && m_acceptNothing)
                    return GetResult.Nothing;
                var option = m_options.FirstOrDefault(o => o.Name.Equals(line, StringComparison.OrdinalIgnoreCase));
                if (option.Toggle != null)
                {
                    option.Toggle.CurrentValue = !option.Toggle.CurrentValue;
                    return GetResult.Option;
                }
                Console.WriteLine($"\"{line}\" is not an option.");
            }
        }
    }
}
