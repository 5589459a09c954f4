/*
 * Decides whether an event becomes a text overlay and where the result goes. The constructor fills
 * in missing LocalLiveTOSettings keys before any push reads them. ProcessTextOverlay does nothing
 * unless live or historical local text overlay is enabled. It builds the overlay with
 * RadiantOverlayCreator and passes it to PushMessageToTextOverlay. In group mode that method
 * inserts the overlay into the event packet and pushes the packet's compact overlay. In the other
 * mode it hands the overlay to the collector and pushes only when the collector returns a packet.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Collectors;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Collectors.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Creators;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Creators.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models;
using System;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Logging;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay
{
	class MessageOverlay : IMessageOverlay
	{
		private readonly IRadiantOverlayCreator _overlayCreator;
		private readonly IRadiantOverlayCollector _overlayCollector;
		private readonly PreParserConfiguration _configuration;
		private readonly ParserEventModule _parserEventModule;

		public MessageOverlay(PreParserConfiguration configuration)
		{
			this._configuration = configuration;

			// The event module is obtained through GetInstance rather than created here.
			_parserEventModule = ParserEventModule.GetInstance();

			_overlayCreator = new RadiantOverlayCreator();
			_overlayCollector = new RadiantOverlayCollector(configuration);

			// Must run before any push, because PushMessageToTextOverlay indexes both keys
			// directly and would throw KeyNotFoundException on a missing key.
			CheckLocalLiveToSettings();
		}

		public void ProcessTextOverlay(RadiantEvent radiantEvent, RadiantEventPacket radiantEventPacket)
		{
			if (_configuration.EnableLocalLiveTextOverlay || _configuration.EnableLocalHistoricalTextOverlay)
			{
				try
				{
					var radiantOverlay = _overlayCreator.CreateOverlay(radiantEvent, radiantEventPacket);
					if (radiantOverlay != null)
					{
						PushMessageToTextOverlay(radiantOverlay, radiantEventPacket);
					}
				}
				catch (Exception ex)
				{
					// Failures are logged with the message ID and not rethrown, so one bad event
					// does not stop the caller's processing.
					MainLogger.GetLogger.Error($"Error creating text overlay for message ({radiantEvent?.Message.ID}): {ex.Message}", null);
				}
			}
		}

		/// <summary>
		/// Changes the configuration object that was passed in, so any other holder of that object
		/// sees the added defaults. Keys that already exist keep their values.
		/// </summary>
		private void CheckLocalLiveToSettings()
		{
			if (_configuration.LocalLiveTOSettings == null)
			{
				_configuration.LocalLiveTOSettings = new System.Collections.Generic.Dictionary<string, bool>
				{
					{ "DisplayDataByGroup", false },
					{ "ClearDataAfterTimeSpan", false }
				};
				return;
			}

			if (!_configuration.LocalLiveTOSettings.ContainsKey("DisplayDataByGroup"))
			{
				_configuration.LocalLiveTOSettings.Add("DisplayDataByGroup", false);
			}

			if (!_configuration.LocalLiveTOSettings.ContainsKey("ClearDataAfterTimeSpan"))
			{
				_configuration.LocalLiveTOSettings.Add("ClearDataAfterTimeSpan", false);
			}
		}

		private void PushMessageToTextOverlay(RadiantOverlay radiantOverlay, RadiantEventPacket radiantEventPacket)
		{

			// With grouping on, the packet keeps the overlays and trims them to
			// TextOverlayMaxLinesCount. ClearDataAfterTimeSpan adds TextOverlayDisplayTimeSpan as
			// a further argument. Both values are cast to int.
			if (_configuration.LocalLiveTOSettings["DisplayDataByGroup"])
			{
				if (_configuration.LocalLiveTOSettings["ClearDataAfterTimeSpan"])
					radiantEventPacket.InsertRadiantOverlay(radiantOverlay, (int)_configuration.TextOverlayMaxLinesCount, (int)_configuration.TextOverlayDisplayTimeSpan);
				else
					radiantEventPacket.InsertRadiantOverlay(radiantOverlay, (int)_configuration.TextOverlayMaxLinesCount);

				_parserEventModule.OnPushDataToTextOverlay(radiantEventPacket.GetCompactOverlay(), radiantOverlay.RegisterId, radiantOverlay.LocalDateTime, TextOverlayMode.Default, true);
				return;
			}

			// A null result means the collector has nothing to emit yet, and nothing is pushed.
			RadiantOverlayPacket radiantOverlayPacket = _overlayCollector.AddOverlay(radiantOverlay);
			if (radiantOverlayPacket != null)
			{
				_parserEventModule.OnPushDataToTextOverlay(radiantOverlayPacket.GetCompactOverlay(), radiantOverlay.RegisterId, radiantOverlay.LocalDateTime, TextOverlayMode.Default, true);
			}
		}
	}
}
