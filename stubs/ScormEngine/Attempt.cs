/*
 * Part of the SCORM engine replacement (stubs/, see README): the package read from its manifest
 * (SCORM 1.2 and 2004: the default organization's items that point at a resource) and the attempt's
 * state (the SCO shown, whether the attempt is suspended or ended, each SCO's data model), which the
 * app stores as JSON in its local attempt.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace Garbetro.SCORM.Engine
{
    internal class Sco
    {
        public string Id;
        public string Title;
        public string Href;
    }

    internal static class Package
    {
        public static List<Sco> Read(string manifest)
        {
            var root = XDocument.Parse(manifest).Root;
            Func<XElement, string, IEnumerable<XElement>> children = (e, name) => e.Elements().Where(x => x.Name.LocalName == name);
            Func<XElement, string> xmlBase = e => (string)e?.Attribute(XNamespace.Xml + "base") ?? "";

            var organizations = children(root, "organizations").FirstOrDefault();
            var orgs = organizations == null ? new List<XElement>() : children(organizations, "organization").ToList();
            var org = orgs.FirstOrDefault(o => (string)o.Attribute("identifier") == (string)organizations.Attribute("default")) ?? orgs.FirstOrDefault();
            var resources = children(root, "resources").FirstOrDefault();
            var scos = new List<Sco>();

            foreach (var item in org?.Descendants().Where(e => e.Name.LocalName == "item") ?? Enumerable.Empty<XElement>())
            {
                var resource = resources == null ? null : children(resources, "resource")
                    .FirstOrDefault(r => (string)r.Attribute("identifier") == (string)item.Attribute("identifierref"));
                var href = (string)resource?.Attribute("href");
                if (string.IsNullOrEmpty(href))
                    continue;

                var parameters = (string)item.Attribute("parameters") ?? "";
                if (parameters.StartsWith("?") && href.Contains("?"))
                    parameters = "&" + parameters.Substring(1);
                else if (parameters.Length > 0 && !parameters.StartsWith("?") && !parameters.StartsWith("#"))
                    parameters = (href.Contains("?") ? "&" : "?") + parameters;

                scos.Add(new Sco
                {
                    Id = (string)item.Attribute("identifier"),
                    Title = children(item, "title").FirstOrDefault()?.Value,
                    Href = xmlBase(resources) + xmlBase(resource) + href + parameters
                });
            }

            if (scos.Count == 0)
                throw new InvalidOperationException("The manifest has no item with a launchable resource.");
            return scos;
        }
    }

    internal class ScoState
    {
        public string Id;
        public bool Initialized;
        public bool Terminated;
        public bool Entered;
        public Dictionary<string, string> Data = new Dictionary<string, string>();

        public string Get(string name)
        {
            string value;
            return Data.TryGetValue(name, out value) && value != "" ? value : null;
        }

        float? Number(string name)
        {
            float value;
            return float.TryParse(Get(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (float?)null;
        }

        [JsonIgnore]
        public bool Completed
        {
            get
            {
                var lesson = Get("cmi.core.lesson_status");
                return Get("cmi.completion_status") == "completed" || lesson == "completed" || lesson == "passed" || lesson == "failed";
            }
        }

        [JsonIgnore]
        public bool? Success
        {
            get
            {
                var status = Get("cmi.success_status") ?? Get("cmi.core.lesson_status");
                return status == "passed" ? true : status == "failed" ? false : (bool?)null;
            }
        }

        [JsonIgnore]
        public float? Raw => Number("cmi.score.raw") ?? Number("cmi.core.score.raw");

        [JsonIgnore]
        public float? Scaled
        {
            get
            {
                var scaled = Number("cmi.score.scaled");
                if (scaled.HasValue || !Raw.HasValue)
                    return scaled;
                var min = Number("cmi.score.min") ?? Number("cmi.core.score.min") ?? 0;
                var max = Number("cmi.score.max") ?? Number("cmi.core.score.max") ?? 100;
                return max > min ? (Raw - min) / (max - min) : null;
            }
        }

        [JsonIgnore]
        public float Progress => Completed ? 1 : Math.Max(0, Math.Min(1, Number("cmi.progress_measure") ?? 0));
    }

    internal class AttemptState
    {
        public int Current;
        public bool Suspended;
        public bool Ended;
        public string LastError = "0";
        public List<ScoState> Scos = new List<ScoState>();

        /// <summary>The stored state, or a new attempt when there is none or it ended and may not go on.</summary>
        public static AttemptState Load(IContext context, List<Sco> package, bool isInit)
        {
            var state = string.IsNullOrEmpty(context.State) ? null : JsonConvert.DeserializeObject<AttemptState>(context.State);
            if (state == null || (isInit && state.Ended && !context.AllowContinue))
                state = new AttemptState();
            if (isInit)
            {
                state.Ended = false;
                state.Scos.ForEach(s => s.Initialized = s.Terminated = false);
            }

            state.Scos = package.Select(sco => state.Scos.FirstOrDefault(s => s.Id == sco.Id) ?? new ScoState { Id = sco.Id }).ToList();
            state.Current = Math.Max(0, Math.Min(state.Current, package.Count - 1));
            return state;
        }

        [JsonIgnore]
        public ScoState Sco => Scos[Current];

        public string Save() => JsonConvert.SerializeObject(this);

        public AttemptResult Result()
        {
            var scored = Scos.Where(s => s.Raw.HasValue || s.Scaled.HasValue).ToList();
            var success = Scos.Select(s => s.Success).ToList();
            return new AttemptResult
            {
                CompletionStatus = Scos.All(s => s.Completed) ? true : Ended ? false : (bool?)null,
                SuccessStatus = success.Contains(false) ? false : success.Contains(true) ? true : (bool?)null,
                Scale = scored.Any(s => s.Scaled.HasValue) ? scored.Where(s => s.Scaled.HasValue).Average(s => s.Scaled) : null,
                Points = scored.Any(s => s.Raw.HasValue) ? (int?)Math.Round(scored.Sum(s => s.Raw ?? 0)) : null,
                Progress = Scos.Average(s => s.Progress),
                AlternateProgress = (float)Scos.Count(s => s.Completed) / Scos.Count
            };
        }

        /// <summary>The data model values the LMS gives the shown SCO, under both the 1.2 and the 2004 names.</summary>
        public Dictionary<string, string> Defaults(IContext context)
        {
            var mode = context.Mode.ToString().ToLowerInvariant();
            var credit = context.Mode == Mode.Normal ? "credit" : "no-credit";
            var entry = Sco.Get("cmi.exit") == "suspend" || Sco.Get("cmi.core.exit") == "suspend" ? "resume" : Sco.Entered ? "" : "ab-initio";
            return new Dictionary<string, string>
            {
                { "cmi._version", "1.0" },
                { "cmi.learner_id", context.UserId ?? "" }, { "cmi.core.student_id", context.UserId ?? "" },
                { "cmi.learner_name", context.UserName ?? "" }, { "cmi.core.student_name", context.UserName ?? "" },
                { "cmi.mode", mode }, { "cmi.core.lesson_mode", mode },
                { "cmi.credit", credit }, { "cmi.core.credit", credit },
                { "cmi.entry", entry }, { "cmi.core.entry", entry },
                { "cmi.completion_status", "unknown" }, { "cmi.success_status", "unknown" },
                { "cmi.core.lesson_status", "not attempted" },
                { "cmi.location", "" }, { "cmi.core.lesson_location", "" },
                { "cmi.suspend_data", "" }, { "cmi.launch_data", "" }
            };
        }

        /// <summary>The value of an element: stored, a default, or a collection's _count; null when it has none.</summary>
        public string Value(IContext context, string name)
        {
            string value;
            if (Sco.Data.TryGetValue(name, out value) || Defaults(context).TryGetValue(name, out value))
                return value;
            if (name.EndsWith("._count"))
            {
                var prefix = name.Substring(0, name.Length - "_count".Length);
                return Sco.Data.Keys.Where(k => k.StartsWith(prefix))
                    .Select(k => k.Substring(prefix.Length).Split('.')[0]).Where(n => n.All(char.IsDigit)).Distinct().Count()
                    .ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }
    }
}
