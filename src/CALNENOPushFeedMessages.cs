/*
 * Defines the messages delivered by the push feed. An abstract base holds a public MessageType
 * field, and each concrete subclass sets that field in its constructor to its own type, so a
 * consumer can switch on MessageType and then cast to the matching class. Most payload properties
 * have internal setters, which makes the messages read-only outside the assembly. The exceptions
 * are the market depth message, whose setters are public, and the connection message, whose
 * setters are private and are filled only through its constructors. The auction tick message
 * derives from the quote tick message and so reports the Quote type.
 */
using System;

namespace GarteTia
{
	/// <summary>
	/// Carries a triggered limit: symbol identifiers and currency, the AktKurs and LimitKurs
	/// prices, LimitArt, and the Datum and Zeit values as raw ints.
	/// </summary>
	public class CALNENOAlertTriggerMessage : CALNENOPushFeedMessage
	{
		public int SymbolId { get; internal set; }

		public string Symbol { get; internal set; }

		public string Name { get; internal set; }

		public string ISIN { get; internal set; }

		public string FullSymbol { get; internal set; }

		public string EDV { get; internal set; }

		public string Currency { get; internal set; }

		public long BoerseNr { get; internal set; }

		public short SecurityType { get; internal set; }

		public double AktKurs { get; internal set; }

		public double LimitKurs { get; internal set; }

		public byte LimitArt { get; internal set; }

		public int Datum { get; internal set; }

		public int Zeit { get; internal set; }

		public int BenachrichtigungsId { get; internal set; }

		public string Limittext { get; internal set; }

		public CALNENOAlertTriggerMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.LimitTrigger;
		}
	}

	/// <summary>
	/// Carries the changed alert as a whole CALNENOAlert object instead of single fields.
	/// </summary>
	public class CALNENOAlertUpdateMessage : CALNENOPushFeedMessage
	{
		public CALNENOAlert Alert { get; internal set; }

		public CALNENOAlertUpdateMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.LimitUpdate;
		}
	}

	public class CALNENOCorrectionMessage : CALNENOPushFeedMessage
	{
		public CALNENOQuoteCorrectionTypes QuoteCorrection { get; internal set; }

		public CALNENOQuoteTick CorrectedQuoteTick { get; internal set; }

		public int SymbolNo { get; internal set; }

		public CALNENOCorrectionMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.Correction;
		}
	}

	public class CALNENOInfoMessage : CALNENOPushFeedMessage
	{
		public string Message { get; internal set; }

		public CALNENOInfoMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.Info;
		}
	}

	/// <summary>
	/// All setters are public here, so code outside the assembly can build and fill this message,
	/// unlike most other message types.
	/// </summary>
	public class CALNENOMarketDepthMessage : CALNENOPushFeedMessage
	{
		public int Position { get; set; }

		public int SymbolNo { get; set; }

		public CALNENOQuoteTypes QuoteType { get; set; }

		public CALNENOQuoteTick QuoteTick { get; set; }

		public CALNENOMarketDepthMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.MarketDepth;
		}
	}

	public class CALNENONewsMessage : CALNENOPushFeedMessage
	{
		public CALNENONews NewsMsg { get; internal set; }

		public CALNENONewsMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.News;
		}
	}
	// Pingmeldung
	public class CALNENOPingMessage: CALNENOPushFeedMessage
	{
		/// <summary>
		/// Public fields instead of properties; ServerDate starts at DateTime.MinValue and
		/// PushFeedNodeNr at 0 until they are assigned.
		/// </summary>
		public DateTime ServerDate;
		public int PushFeedNodeNr;

		public CALNENOPingMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.Ping;
			ServerDate = DateTime.MinValue;
			PushFeedNodeNr = 0;
		}
	}

	public abstract class CALNENOPushFeedMessage
	{
		public CALNENOPushFeedMessageTypes MessageType;
		/// <summary>
		/// Protected, so only subclasses can construct it; the base never assigns MessageType, so a
		/// subclass that skips the assignment leaves the field at the enum's default value.
		/// </summary>
		protected CALNENOPushFeedMessage() {}

	}

	public class CALNENOPushFeedConnectionMessage : CALNENOPushFeedMessage
	{
		public string Name { get; private set; }

		public CALNENOPushFeedOnlineStatusTypes Status { get; private set; }

		public DateTime NextReconnectTry { get; private set; }

		/// <summary>
		/// Leaves Name null and Status at its enum default; because the setters are private, they
		/// keep those values for the lifetime of this instance.
		/// </summary>
		public CALNENOPushFeedConnectionMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.ConnectionStatus;
			NextReconnectTry = DateTime.MinValue;
		}

		/// <summary>
		/// Throws ArgumentException for a null, empty or whitespace-only name before any property
		/// is set; NextReconnectTry is DateTime.MinValue when no retry time is given.
		/// </summary>
		public CALNENOPushFeedConnectionMessage(string name, CALNENOPushFeedOnlineStatusTypes status)
		{
			if (String.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentException("Neither null nor whitespace allowed.");
			}
			Name = name;
			Status = status;
			NextReconnectTry = DateTime.MinValue;
			MessageType = CALNENOPushFeedMessageTypes.ConnectionStatus;
		}

		/// <summary>
		/// Makes the same name check, then stores the given next reconnect time instead of
		/// MinValue.
		/// </summary>
		public CALNENOPushFeedConnectionMessage(string name, CALNENOPushFeedOnlineStatusTypes status, DateTime nextReconnectTry)
		{
			if (String.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentException("Neither null nor whitespace allowed.");
			}
			Name = name;
			Status = status;
			NextReconnectTry = nextReconnectTry;
			MessageType = CALNENOPushFeedMessageTypes.ConnectionStatus;
		}
	}

	public class CALNENOQuoteTickMessage : CALNENOPushFeedMessage
	{
		public int SymbolNo { get; internal set; }

		public CALNENOQuoteTypes QuoteType { get; internal set; }

		public CALNENOQuoteTick QuoteTick { get; internal set; }

		public CALNENOQuoteTickMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.Quote;
		}

		/// <summary>
		/// Sets all three payload values directly; the parameterless constructor leaves SymbolNo at
		/// 0 and QuoteType and QuoteTick at their defaults.
		/// </summary>
		public CALNENOQuoteTickMessage(int mySymbolNo, CALNENOQuoteTypes myQuoteType, CALNENOQuoteTick myTick)
		{
			MessageType = CALNENOPushFeedMessageTypes.Quote;
			SymbolNo = mySymbolNo;
			QuoteType = myQuoteType;
			QuoteTick = myTick;
		}
	}

	public class CALNENOAuctionTickMessage : CALNENOQuoteTickMessage
	{
		public CALNENOAuctionPhases AuctionPhase { get; internal set; }

		/// <summary>
		/// The empty body relies on the base constructor running first, which sets MessageType to
		/// Quote; AuctionPhase stays at its default until it is set inside the assembly.
		/// </summary>
		public CALNENOAuctionTickMessage() {}
	}

	/// <summary>
	/// Carries two interval values and an optional text for a reconnect instruction.
	/// </summary>
	public class CALNENOReconnectMessage : CALNENOPushFeedMessage
	{
		public int FirstIntervall { get; internal set; }

		public int SecondIntervall { get; internal set; }

		public string OptionalText { get; internal set; }

		public CALNENOReconnectMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.Reconnect;
		}
	}

	public class CALNENOSymbolUpdateMessage : CALNENOPushFeedMessage
	{
		public CALNENOSymbol Symbol { get; internal set; }

		public CALNENOSymbolUpdateMessage()
		{
			MessageType = CALNENOPushFeedMessageTypes.SymbolUpdate;
		}
	}
}
