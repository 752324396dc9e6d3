/*
 * Declares the delegate signature for handlers receiving a sender and a
 * LogRecordReceivedEventArgs.
 */
using System.Net.NetworkInformation;
using NLog;
using NLog.Config;
using NLog.Targets;
using ConfigurationItemFactory = NLog.Config.ConfigurationItemFactory;

namespace AlveTo.Gui.Services;

public delegate void LogRecordReceivedEventHandler(object sender, LogRecordReceivedEventArgs e);
