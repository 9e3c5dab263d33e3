/*
 * Shared helpers for a console program: one parser turns dash-named arguments into a name-to-value
 * map, a named mutex keeps a single copy running, NLog records errors, and a helper appends a UPC
 * check digit. ConsoleApp parses the arguments when it is built, and Dispose releases the mutex
 * only after AcquireMutex has won it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using NLog;


namespace WELVANIX.Common;

public class ConsoleApp : IDisposable
{
    private Mutex _mutex;

    public ConsoleApp(string[] args)
    {
        CommandLineParser = new CommandLineParser(args);
    }

    public CommandLineParser CommandLineParser { get; }

    public bool AcquireMutex()
    {
        var mutex = new Mutex(false, Assembly.GetEntryAssembly().GetName().Name);
        // WaitOne(0) tests the mutex without waiting, and the mutex is kept only when this process
        // got it.
        if (mutex.WaitOne(0))
            _mutex = mutex;
        return _mutex != null;
    }

    public void Dispose()
    {
        _mutex?.ReleaseMutex();
    }
}

public class CommandLineParser
{
    public CommandLineParser(string[] args)
    {
        string name = null;
        foreach (var arg in args)
        {
            // A dash starts a new name with an empty value, and a later bare word overwrites that
            // value, so "-x 1 2" gives x = "2"; words before any dash are dropped.
            if (arg.StartsWith("-"))
                Params[name = arg.Substring(1)] = "";
            else if (name != null)
                Params[name] = arg;
        }
    }

    public Dictionary<string, string> Params { get; } = new();
}

public static class ExceptionHandler
{
    private static readonly Logger _log = LogManager.GetCurrentClassLogger();

    public static void Handle(Exception ex)
    {
        _log.Error(ex, ex.Message);
    }
}

public static class StringUtils
{
    public static string ExpandUpc(string code)
    {
        int sum = 0;
        for (int i = 0; i < code.Length; i++)
            sum += (code[code.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
        return code + (10 - sum % 10) % 10;
    }
}
