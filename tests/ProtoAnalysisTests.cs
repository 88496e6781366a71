/*
 * xunit facts check the protobuf-net mapping, equality and ordering of the ProtoAnalysis record
 * classes. Encode and Decode wrap the serializer over memory streams, so each fact either
 * round-trips an object or decodes hand-written bytes. AssertEqualsRule and AssertSortsBy hold the
 * checks shared across classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProtoBuf;
using Xunit;

namespace QuateVia.protobuf.analysis.Tests {
	public class ProtoAnalysisTests {
		/// <summary>
		/// ToArray copies the whole buffer wherever the position ended, so no rewind is needed.
		/// </summary>
		static byte[] Encode<T> (T value) {
			var stream = new MemoryStream ();
			Serializer.Serialize (stream, value);
			return stream.ToArray ();
		}

		/// <summary>
		/// The params array lets a fact pass raw bytes inline.
		/// </summary>
		static T Decode<T> (params byte[] bytes) {
			return Serializer.Deserialize<T> (new MemoryStream (bytes));
		}

		[Fact]
		public void PlayerRoundTripsEveryMember () {
			var logEvents = new List<ProtoAnalysisLogEvent> { new ProtoAnalysisLogEvent { timeStamp = 5, eventType = 7, eventParameters = new Dictionary<string, string> { { "key", "value" } } } };
			var trial = new ProtoAnalysisTrial { timeStamp = 40, endTimeStamp = 41, logEvents = logEvents,
				trialItems = new List<ProtoAnalysisTrialItem> { new ProtoAnalysisTrialItem { name = "a", isTarget = true }, new ProtoAnalysisTrialItem { name = "b" } } };
			var level = new ProtoAnalysisLevel { timeStamp = 30, endTimeStamp = 39, logEvents = logEvents, logVersion = 3, levelName = "level", templateName = "template",
				moduleName = "module", trials = new List<ProtoAnalysisTrial> { trial }, levelIntention = 4, analysisMethod = 5, analysisType = "type" };
			var virtualSession = new ProtoAnalysisVirtualSession { timeStamp = 20, endTimeStamp = 29, logEvents = logEvents,
				levels = new List<ProtoAnalysisLevel> { level }, levelTimeStamps = new List<long> { 30, 35 } };
			var player = new ProtoAnalysisPlayer { playerID = 1, researchCode = "code", excludeFromAnalysis = true, sessions = new List<ProtoAnalysisSession> {
				new ProtoAnalysisSession { timeStamp = 10, logVersion = 2, versionCode = 6, virtualSessions = new List<ProtoAnalysisVirtualSession> { virtualSession } },
				new ProtoAnalysisSession { timeStamp = 11, logVersion = 2, versionCode = 0 } } };

			var read = Decode<ProtoAnalysisPlayer> (Encode (player));

			// Strict equivalence compares both graphs member by member. The second session's
			// versionCode of 0 must survive even though an absent value reads as -1.
			Assert.Equivalent (player, read, true);
			// An unset list comes back null, not empty.
			Assert.Null (read.sessions[1].virtualSessions);
		}

		[Fact]
		public void EventHolderDecodesThroughBaseAsItsSubtype () {
			var holders = new ProtoAnalysisEventHolder[] { new ProtoAnalysisVirtualSession { timeStamp = 1 }, new ProtoAnalysisLevel { timeStamp = 2 }, new ProtoAnalysisTrial { timeStamp = 3 } };
			// Each subtype's encoding must start with its own two-byte prefix. Decoding it through
			// the base type must rebuild that subtype with its timeStamp.
			var tags = new[] { new byte[] { 0xFA, 0x01 }, new byte[] { 0x82, 0x02 }, new byte[] { 0x8A, 0x02 } };
			for (int i = 0; i < holders.Length; i++) {
				byte[] bytes = Encode (holders[i]);
				var read = Decode<ProtoAnalysisEventHolder> (bytes);

				Assert.Equal (tags[i], bytes.Take (2));
				Assert.IsType (holders[i].GetType (), read);
				Assert.Equal (holders[i].timeStamp, read.timeStamp);
			}
		}

		[Fact]
		public void MissingVersionCodeReadsBackAsMinusOne () {
			// The inputs differ only in the trailing 0x20, 0x00. Without those bytes versionCode
			// defaults to -1, and with them an explicit 0 is kept.
			Assert.Equal (-1, Decode<ProtoAnalysisSession> (0x08, 0xE8, 0x07, 0x10, 0x02).versionCode);
			Assert.Equal (0, Decode<ProtoAnalysisSession> (0x08, 0xE8, 0x07, 0x10, 0x02, 0x20, 0x00).versionCode);
		}

		/// <summary>
		/// List.Contains calls IEquatable Equals here. So same must match despite differing outside
		/// the rule, other must not match, and null (default for these classes) must not match.
		/// </summary>
		static void AssertEqualsRule<T> (T record, T same, T other) where T : IEquatable<T> {
			Assert.True (new List<T> { record }.Contains (same));
			Assert.False (record.Equals (other));
			Assert.False (record.Equals (default (T)));
		}

		[Fact]
		public void EqualsFollowsEachClassRule () {
			// Each call changes non-key fields in the second record and a key field in the third.
			// Player keys on playerID, and the session, virtual session, level and trial key on
			// timeStamp. The log event keys on timeStamp and eventType, with null and empty
			// eventParameters counting as equal.
			AssertEqualsRule (new ProtoAnalysisPlayer { playerID = 1, researchCode = "a" }, new ProtoAnalysisPlayer { playerID = 1, researchCode = "b", excludeFromAnalysis = true },
				new ProtoAnalysisPlayer { playerID = 2, researchCode = "a" });
			AssertEqualsRule (new ProtoAnalysisSession { timeStamp = 1, logVersion = 1 }, new ProtoAnalysisSession { timeStamp = 1, logVersion = 2 }, new ProtoAnalysisSession { timeStamp = 2, logVersion = 1 });
			AssertEqualsRule (new ProtoAnalysisVirtualSession { timeStamp = 1, endTimeStamp = 5 }, new ProtoAnalysisVirtualSession { timeStamp = 1, endTimeStamp = 6 }, new ProtoAnalysisVirtualSession { timeStamp = 2, endTimeStamp = 5 });
			AssertEqualsRule (new ProtoAnalysisLevel { timeStamp = 1, levelName = "a" }, new ProtoAnalysisLevel { timeStamp = 1, levelName = "b" }, new ProtoAnalysisLevel { timeStamp = 2, levelName = "a" });
			AssertEqualsRule (new ProtoAnalysisTrial { timeStamp = 1 }, new ProtoAnalysisTrial { timeStamp = 1, endTimeStamp = 2 }, new ProtoAnalysisTrial { timeStamp = 2 });
			var logEvent = new ProtoAnalysisLogEvent { timeStamp = 1, eventType = 1 };
			AssertEqualsRule (logEvent, new ProtoAnalysisLogEvent { timeStamp = 1, eventType = 1, eventParameters = new Dictionary<string, string> () }, new ProtoAnalysisLogEvent { timeStamp = 1, eventType = 2 });
			Assert.False (logEvent.Equals (new ProtoAnalysisLogEvent { timeStamp = 2, eventType = 1 }));
		}

		/// <summary>
		/// The list starts reversed, so Sort must swap it. CompareTo against null must return
		/// exactly -1, which places null after every record.
		/// </summary>
		static void AssertSortsBy<T> (Func<T, long> key, T later, T earlier) where T : IComparable<T> {
			var list = new List<T> { later, earlier };
			list.Sort ();
			Assert.Equal (new[] { key (earlier), key (later) }, list.Select (key));
			Assert.Equal (-1, earlier.CompareTo (default (T)));
		}

		[Fact]
		public void CompareToOrdersByKeyWithNullAfter () {
			AssertSortsBy (p => p.playerID, new ProtoAnalysisPlayer { playerID = 2 }, new ProtoAnalysisPlayer { playerID = 1 });
			AssertSortsBy (s => s.timeStamp, new ProtoAnalysisSession { timeStamp = 2 }, new ProtoAnalysisSession { timeStamp = 1 });
			AssertSortsBy (v => v.timeStamp, new ProtoAnalysisVirtualSession { timeStamp = 2 }, new ProtoAnalysisVirtualSession { timeStamp = 1 });
			AssertSortsBy (l => l.timeStamp, new ProtoAnalysisLevel { timeStamp = 2 }, new ProtoAnalysisLevel { timeStamp = 1 });
			AssertSortsBy (t => t.timeStamp, new ProtoAnalysisTrial { timeStamp = 2 }, new ProtoAnalysisTrial { timeStamp = 1 });
			// The later event has the smaller eventType, so the expected order shows that
			// timeStamp decides first.
			AssertSortsBy (e => e.timeStamp, new ProtoAnalysisLogEvent { timeStamp = 2, eventType = 1 }, new ProtoAnalysisLogEvent { timeStamp = 1, eventType = 2 });
		}
	}
}
