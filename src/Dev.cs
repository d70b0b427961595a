/*
 * Wraps log4net behind static methods that pick a logger by name, optionally attach an exception,
 * and write at Debug, Info, Error or Fatal level. Every public method first runs initLogger if the
 * isInitialized flag is still false, so log4net is configured from an XML file on the first call,
 * with no separate setup step. Plain messages are prefixed as "Message: {0} ". Initialization also
 * subscribes Log to Unity's threaded log event, so exceptions Unity reports are forwarded to a
 * logger named UnityException.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using UnityEngine;

public class Dev
{
	/// <summary>
	/// Set only at the end of initLogger; until then each public call tries configuration again.
	/// </summary>
	private static bool isInitialized = false;
	/// <summary>
	/// Named after the Dev type; only Debug(string) writes through this field, while the other
	/// methods fetch a logger by name on each call.
	/// </summary>
	private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	public static void Error(Exception ex, string className)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		// A null exception logs nothing at all, not even the message.
		if (ex == null)
		{
			return;
		}

		if (String.IsNullOrEmpty(className))
		{
			// GetCurrentMethod runs inside Dev, so the fallback logger name is always Dev's type
			// name, not the caller's.
			className = MethodBase.GetCurrentMethod().DeclaringType.ToString();
		}
		ILog logger = LogManager.GetLogger(className);
		logger.Error("Chyba", ex);
	}

	public static void Error(string message, Exception ex, string className)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		if (ex == null)
		{
			return;
		}

		if (String.IsNullOrEmpty(className))
		{
			className = MethodBase.GetCurrentMethod().DeclaringType.ToString();
		}
		ILog logger = LogManager.GetLogger(className);
		logger.Error(message, ex);
	}

	public static void Error(string message, Exception ex)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		if (ex == null)
		{
			return;
		}

		string className = MethodBase.GetCurrentMethod().DeclaringType.ToString();
		ILog logger = LogManager.GetLogger(className);
		logger.Error(message, ex);
	}

	public static void Error(Exception ex)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		if (ex == null)
		{
			return;
		}

		string className = MethodBase.GetCurrentMethod().DeclaringType.ToString();
		ILog logger = LogManager.GetLogger(className);
		logger.Error("Chyba", ex);
	}

	public static void Info(string message, string className)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		if (String.IsNullOrEmpty(className))
		{
			className = MethodBase.GetCurrentMethod().DeclaringType.ToString();
		}
		ILog logger = LogManager.GetLogger(className);
		// For the message "loaded", this yields "Message: loaded " with a trailing space.
		string messageFormat = String.Format("Message: {0} ", message);
		logger.Info(messageFormat);
	}

	public static void Error(string message, string className)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		if (String.IsNullOrEmpty(className))
		{
			className = MethodBase.GetCurrentMethod().DeclaringType.ToString();
		}
		ILog logger = LogManager.GetLogger(className);

		string messageFormat = String.Format("Message: {0} ", message);
		logger.Error(messageFormat);
	}

	public static void Fatal(string message, string className)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		if (String.IsNullOrEmpty(className))
		{
			className = MethodBase.GetCurrentMethod().DeclaringType.ToString();
		}
		ILog logger = LogManager.GetLogger(className);

		string messageFormat = String.Format("Message: {0} ", message);
		logger.Fatal(messageFormat);
	}

	public static void Debug(string message, string className)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		if (String.IsNullOrEmpty(className))
		{
			className = MethodBase.GetCurrentMethod().DeclaringType.ToString();
		}
		ILog logger = LogManager.GetLogger(className);

		string messageFormat = String.Format("Message: {0} ", message);
		logger.Debug(messageFormat);
	}

	public static void Info(string message)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		// Without a class name, messages go to a logger named "logger" rather than one named after
		// Dev.
		ILog logger = LogManager.GetLogger("logger");
		string messageFormat = String.Format("Message: {0} ", message);
		logger.Info(messageFormat);
	}

	public static void Error(string message)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		ILog logger = LogManager.GetLogger("logger");
		string messageFormat = String.Format("Message: {0} ", message);
		logger.Error(messageFormat);
	}

	public static void Debug(string message)
	{

		if (!isInitialized)
		{
			initLogger();
		}

		string messageFormat = String.Format("Message: {0} ", message);
		logger.Debug(messageFormat);
	}

	public static void Fatal(string message)
	{
		if (!isInitialized)
		{
			initLogger();
		}

		ILog logger = LogManager.GetLogger("logger");
		string messageFormat = String.Format("Message: {0} ", message);
		logger.Fatal(messageFormat);
	}

	private static void Log(string text, string stackTrace, LogType type)
	{
		// Only Unity's Exception type is forwarded, as an Error entry that carries the stack
		// trace; logs of any other type are dropped here.
		if (type.ToString().Equals("Exception"))
		{
			ILog logger = LogManager.GetLogger("UnityException");
			string message = String.Format("Message: {0} StackTrace:{1} ", text, stackTrace);
			logger.Error(message);
			return;
		}
	}

	private static void initLogger()
	{
		// The config file sits one directory above Unity's data folder.
		string fileName = Application.dataPath + "/../log4net.xml";
		FileInfo fileInfo = new FileInfo(fileName);
		XmlConfigurator.Configure(fileInfo);

		// The handler is attached after configuring, so forwarded Unity exceptions reach an
		// already configured log4net.
		Application.logMessageReceivedThreaded += Log;
		isInitialized = true;
	}
}
