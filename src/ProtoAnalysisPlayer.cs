/*
 * Defines the protobuf-net schema for a nested analysis log: a player holds sessions, a session
 * holds virtual sessions, a virtual session holds levels, and a level holds trials and their named
 * items. Virtual sessions, levels and trials share an abstract base that carries start and end
 * timestamps and a list of log events, and they serialize through that base. Equality and ordering
 * use one key per type: playerID for players and the start timeStamp for the others, except trial
 * items, which have neither, and log events, which also match on eventType.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.ComponentModel;

// ReSharper disable RedundantNameQualifier
// ReSharper disable InconsistentNaming
// ReSharper disable ConvertToAutoProperty
// ReSharper disable RedundantExtendsListEntry

namespace QuateVia.protobuf.analysis {
	/// <summary>
	/// The numbers in ProtoMember are wire tags, so renumbering a field stops earlier data from
	/// reading back into it.
	/// </summary>
	[ProtoContract]
	public class ProtoAnalysisPlayer : IEquatable<ProtoAnalysisPlayer>, IComparable<ProtoAnalysisPlayer> {
		[ProtoMember(1, IsRequired = true)]
		public long playerID;
		[ProtoMember(2, IsRequired = false)]
		public string researchCode;
		[ProtoMember(3, IsRequired = false)]
		public List<ProtoAnalysisSession> sessions;
		[ProtoMember(4, IsRequired = false)]
		public bool excludeFromAnalysis;
		
		#region IEquatable<ProtoAnalysisPlayer> Members
		
		/// <summary>
		/// Only playerID counts, so two players with the same ID but different sessions or
		/// researchCode are equal.
		/// </summary>
		public bool Equals (ProtoAnalysisPlayer other) {
			return other != null && other.playerID == this.playerID;
		}

		/// <summary>
		/// Sorts ascending by playerID, and a null other returns -1, so null sorts after every
		/// player; for IDs 7 and 3, 7.CompareTo(3) is 1, putting 3 first.
		/// </summary>
		public int CompareTo (ProtoAnalysisPlayer other) {
			if (other == null)
				return -1;

			return this.playerID.CompareTo (other.playerID);
		}

		#endregion
	}
	[ProtoContract]
	public class ProtoAnalysisSession : IEquatable<ProtoAnalysisSession>, IComparable<ProtoAnalysisSession> {
		[ProtoMember(1, IsRequired = true)]
		public long timeStamp;
		[ProtoMember(2, IsRequired = true)]
		public int logVersion;
		[ProtoMember(3, IsRequired = false)]
		public List<ProtoAnalysisVirtualSession> virtualSessions;
		/// <summary>
		/// protobuf-net does not apply DefaultValue when it reads; a missing field keeps the value
		/// the object was created with, so the initial -1 makes it read back as -1 and keeps a real
		/// 0 distinguishable.
		/// </summary>
		[ProtoMember(4, IsRequired = true)]
		[DefaultValue(-1)]
		public int versionCode = -1;
		
		
		#region IEquatable<ProtoAnalysisSession> Members
		
		/// <summary>
		/// Sessions match on timeStamp alone; logVersion, versionCode and virtualSessions are
		/// ignored.
		/// </summary>
		public bool Equals (ProtoAnalysisSession other) {
			return other != null && other.timeStamp == this.timeStamp;
		}
		
		public int CompareTo (ProtoAnalysisSession other) {
			if (other == null)
				return -1;
			
			return this.timeStamp.CompareTo (other.timeStamp);
		}
		
		#endregion
	}
	/// <summary>
	/// timeStamp, logEvents and endTimeStamp come from ProtoAnalysisEventHolder, and Equals and
	/// CompareTo read the inherited timeStamp.
	/// </summary>
	[ProtoContract]
	public class ProtoAnalysisVirtualSession : ProtoAnalysisEventHolder, IEquatable<ProtoAnalysisVirtualSession>, IComparable<ProtoAnalysisVirtualSession> {
		/// <summary>
		/// Tags 1 and 2 do not clash with the base's tags 1 to 3, because protobuf-net writes
		/// subtype fields inside the sub-message that the base's ProtoInclude tag opens.
		/// </summary>
		[ProtoMember(1, IsRequired = false)]
		public List<ProtoAnalysisLevel> levels;
		[ProtoMember(2, IsRequired = false)]
		public List<long> levelTimeStamps;

		
		
		#region IEquatable<ProtoAnalysisVirtualSession> Members
		
		public bool Equals (ProtoAnalysisVirtualSession other) {
			return other != null && other.timeStamp == this.timeStamp;
		}
		
		public int CompareTo (ProtoAnalysisVirtualSession other) {
			if (other == null)
				return -1;
			
			return this.timeStamp.CompareTo (other.timeStamp);
		}
		
		#endregion
	}
	[ProtoContract]
	public class ProtoAnalysisLevel : ProtoAnalysisEventHolder, IEquatable<ProtoAnalysisLevel>, IComparable<ProtoAnalysisLevel>
    {
		[ProtoMember(1, IsRequired = true)]
		public int logVersion;
		[ProtoMember(2, IsRequired = true)]
		public string levelName;
		[ProtoMember(3, IsRequired = true)]
		public string templateName;
		[ProtoMember(4, IsRequired = true)]
		public string moduleName;
		[ProtoMember(5, IsRequired = false)]
		public List<ProtoAnalysisTrial> trials;
		[ProtoMember(6, IsRequired = false)]
		public int levelIntention;
		[ProtoMember(7, IsRequired = false)]
		public int analysisMethod;
		[ProtoMember(8, IsRequired = false)]
		public string analysisType;
		
		#region IEquatable<ProtoAnalysisLevel> Members
		
		/// <summary>
		/// Levels match and sort on the inherited start timeStamp, not on levelName or
		/// templateName.
		/// </summary>
		public bool Equals (ProtoAnalysisLevel other) {
			return other != null && other.timeStamp == this.timeStamp;
		}
		
		public int CompareTo (ProtoAnalysisLevel other) {
			if (other == null)
				return -1;
			
			return this.timeStamp.CompareTo (other.timeStamp);
		}
		
		#endregion
	}
	[ProtoContract]
	public class ProtoAnalysisTrial : ProtoAnalysisEventHolder, IEquatable<ProtoAnalysisTrial>, IComparable<ProtoAnalysisTrial>
    {
		[ProtoMember(1, IsRequired = false)]
		public List<ProtoAnalysisTrialItem> trialItems;
		
		#region IEquatable<ProtoAnalysisTrial> Members
		
		public bool Equals (ProtoAnalysisTrial other) {
			return other != null && other.timeStamp == this.timeStamp;
		}
		
		/// <summary>
		/// A null other returns -1, the same null ordering used by the other types here.
		/// </summary>
		public int CompareTo (ProtoAnalysisTrial other) {
			if (other == null)
				return -1;
			
			return this.timeStamp.CompareTo (other.timeStamp);
		}

		#endregion
	}
	[ProtoContract]
	public class ProtoAnalysisTrialItem {
		[ProtoMember(1, IsRequired = true)]
		public string name;
		[ProtoMember(2, IsRequired = true)]
		public bool isTarget;
	}
	/// <summary>
	/// Tags 31 to 33 record which concrete subtype was written, and on reading they pick the class
	/// to create, since the abstract base cannot be created itself. A new subtype needs a new,
	/// unused include tag.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(31, typeof(ProtoAnalysisVirtualSession))]
	[ProtoInclude(32, typeof(ProtoAnalysisLevel))]
	[ProtoInclude(33, typeof(ProtoAnalysisTrial))]
	public abstract class ProtoAnalysisEventHolder {
		[ProtoMember(1, IsRequired = true)]
		public long timeStamp;
		[ProtoMember(2, IsRequired = false)]
		public List<ProtoAnalysisLogEvent> logEvents;
		[ProtoMember(3, IsRequired = true)]
		public long endTimeStamp;
	}
	
	[ProtoContract]
	public class ProtoAnalysisLogEvent : IEquatable<ProtoAnalysisLogEvent>, IComparable<ProtoAnalysisLogEvent> {
		[ProtoMember(1, IsRequired = true)]
		public long timeStamp;
		[ProtoMember(2, IsRequired = true)]
		public int eventType;
		[ProtoMember(3, IsRequired = false)]
		public Dictionary<string, string> eventParameters;

		/// <summary>
		/// Equal needs both eventType and timeStamp to match, while CompareTo uses timeStamp only.
		/// Two events at the same moment with different types therefore compare as 0 but are not
		/// Equal.
		/// </summary>
		public bool Equals (ProtoAnalysisLogEvent other) {
			return other != null && other.eventType == this.eventType && other.timeStamp == this.timeStamp;
		}

		public int CompareTo (ProtoAnalysisLogEvent other) {
			if (other == null)
				return -1;
			
			return this.timeStamp.CompareTo (other.timeStamp);
		}
	}
}
