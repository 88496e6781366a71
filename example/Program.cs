/*
 * Builds a nested player record, serializes it with protobuf-net to the path in the first
 * argument, reads it back into a new object and prints that copy as an indented tree. Print takes
 * the shared ProtoAnalysisEventHolder base, so virtual sessions, levels and trials use one line
 * format for their time span and log events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace QuateVia.protobuf.analysis.Example {
	public static class Program {
		/// <summary>
		/// Builds a small player record, writes it to the file named by the first argument, reads it
		/// back, sorts its sessions and prints it as an indented tree.
		/// </summary>
		public static void Main (string[] args) {
			var logEvents = new List<ProtoAnalysisLogEvent> {
				new ProtoAnalysisLogEvent { timeStamp = 1010, eventType = 1, eventParameters = new Dictionary<string, string> { { "button", "start" } } },
				new ProtoAnalysisLogEvent { timeStamp = 1025, eventType = 2, eventParameters = new Dictionary<string, string> { { "choice", "circle" } } }
			};
			var trial = new ProtoAnalysisTrial { timeStamp = 1020, endTimeStamp = 1030, logEvents = logEvents, trialItems = new List<ProtoAnalysisTrialItem> {
				new ProtoAnalysisTrialItem { name = "circle", isTarget = true },
				new ProtoAnalysisTrialItem { name = "square", isTarget = false }
			} };
			var level = new ProtoAnalysisLevel { timeStamp = 1015, endTimeStamp = 1040, logVersion = 1, levelName = "level1", templateName = "search",
				moduleName = "attention", trials = new List<ProtoAnalysisTrial> { trial } };
			var virtualSession = new ProtoAnalysisVirtualSession { timeStamp = 1005, endTimeStamp = 1050,
				levels = new List<ProtoAnalysisLevel> { level }, levelTimeStamps = new List<long> { 1015 } };
			// The sessions are listed out of time order (2000 before 1000), and only the second
			// has virtual sessions, so both the sort and the null guard below get used.
			var player = new ProtoAnalysisPlayer { playerID = 42, researchCode = "demo", sessions = new List<ProtoAnalysisSession> {
				new ProtoAnalysisSession { timeStamp = 2000, logVersion = 1, versionCode = 3 },
				new ProtoAnalysisSession { timeStamp = 1000, logVersion = 1, versionCode = 3, virtualSessions = new List<ProtoAnalysisVirtualSession> { virtualSession } }
			} };

			// Indexing args[0] throws when no argument is given. File.Create replaces any file
			// already at that path.
			using (var file = File.Create (args[0]))
				Serializer.Serialize (file, player);
			// Printing from the deserialized copy rather than from player shows only what survived
			// the round trip.
			ProtoAnalysisPlayer read;
			using (var file = File.OpenRead (args[0]))
				read = Serializer.Deserialize<ProtoAnalysisPlayer> (file);
			// The sort uses the sessions' own CompareTo. The tests expect it to order by
			// timeStamp, so session 1000 prints first.
			read.sessions.Sort ();

			Console.WriteLine ("player " + read.playerID + " " + read.researchCode);
			foreach (var session in read.sessions) {
				Console.WriteLine ("  session " + session.timeStamp + " log " + session.logVersion + " version " + session.versionCode);
				// A session with no virtual sessions reads back with a null list, as the tests
				// assert, so the empty fallback keeps foreach from throwing.
				foreach (var virtualSessionRead in session.virtualSessions ?? new List<ProtoAnalysisVirtualSession> ()) {
					Print ("    ", "virtual session", virtualSessionRead);
					foreach (var levelRead in virtualSessionRead.levels) {
						Print ("      ", "level " + levelRead.levelName + " " + levelRead.templateName + " " + levelRead.moduleName, levelRead);
						foreach (var trialRead in levelRead.trials) {
							Print ("        ", "trial", trialRead);
							foreach (var item in trialRead.trialItems)
								Console.WriteLine ("          item " + item.name + (item.isTarget ? " (target)" : ""));
						}
					}
				}
			}
		}

		static void Print (string indent, string label, ProtoAnalysisEventHolder holder) {
			Console.WriteLine (indent + label + " " + holder.timeStamp + " to " + holder.endTimeStamp);
			// Only the trial is given events, so the null guard matters for the level and the
			// virtual session.
			foreach (var logEvent in holder.logEvents ?? new List<ProtoAnalysisLogEvent> ())
				Console.WriteLine (indent + "  event " + logEvent.eventType + " at " + logEvent.timeStamp + " " + string.Join (", ", logEvent.eventParameters));
		}
	}
}
