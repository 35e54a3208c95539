// The host's part, and no more: this console program stands in for the video-management host. It
// loads the plug-in's two definitions from the QualaRix assembly by reflection, as the host does,
// and drives the plug-in's jobs through the host SDK stand-in, printing what each step gives back.
// Settings come from the property definitions' defaults, or from key=value arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.AccessControl.Alarms;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;

internal static class Program
{
    private static void Main(string[] args)
    {
        // Loads the plug-in assembly by its simple name; if it cannot be found this throws before
        // anything else runs.
        var assembly = Assembly.Load("QualaRix");
        // Each definition is created from the one concrete type in the assembly that derives from
        // it; Single throws if there is none or more than one.
        var mipDefinition = Create<PluginDefinition>(assembly);
        var acDefinition = Create<ACPluginDefinition>(assembly);

        // Both definitions are initialised before their name, icon, version and licence requests
        // are read below.
        mipDefinition.Init();
        acDefinition.Init();
        Console.WriteLine($"Plug-in: {mipDefinition.Name} by {mipDefinition.Manufacturer}, version {mipDefinition.VersionString} ({acDefinition.VersionString})");
        Console.WriteLine($"Icon: {mipDefinition.Icon.Width}x{mipDefinition.Icon.Height}");
        foreach (var licence in mipDefinition.PluginLicenseRequest)
        {
            Console.WriteLine($"Licence request: {licence.Name} {licence.PluginId} {licence.LicenseType}");
        }

        // The definition must offer exactly one access-control plug-in, or Single throws.
        var plugin = acDefinition.ACPlugins.Single();
        // Defaults are keyed by property key; two definitions with the same key would make
        // ToDictionary throw.
        var settings = plugin.GetPropertyDefinitions().ToDictionary(d => d.Key, d => d.DefaultValue);
        foreach (var definition in plugin.GetPropertyDefinitions())
        {
            Console.WriteLine($"Setting: {definition.Key} ({definition.DisplayName}), default '{definition.DefaultValue}'");
        }
        // Each argument splits at its first '=' only, so Password=a=b sets Password to a=b.
        // Arguments without '=' are skipped, and a key the plug-in does not define is added and
        // passed on with the rest.
        foreach (var argument in args.Select(a => a.Split(new[] { '=' }, 2)).Where(a => a.Length == 2))
        {
            settings[argument[0]] = argument[1];
        }
        var properties = settings.Select(s => new ACProperty(s.Key, s.Value)).ToList();
        var validation = plugin.ValidateProperties(properties);
        Console.WriteLine(validation.IsValid ? "Settings valid" : $"Settings invalid: {validation.Key}: {validation.ErrorMessage}");

        // The repository is set before Init, so the system holds it from the start; the operator's
        // alarm update near the end goes through this same object.
        var repository = new ACAlarmRepository();
        var system = plugin.GenerateAccessControlSystem();
        system.ACAlarmRepository = repository;
        system.Init(null);
        if (validation.IsValid)
        {
            system.SetProperties(properties);
        }
        else
        {
            Console.WriteLine("Settings not applied: the host keeps settings that fail validation out of the system");
        }

        // Completed once, with the configuration or with null on failure; TrySetResult lets any
        // later status events pass without throwing.
        var fetched = new TaskCompletionSource<ACConfiguration>();
        var eventIds = new List<string>();
        // All handlers are attached before Connect and before the fetch starts, so no early
        // notification is missed.
        system.ConnectionManager.ConnectionStateChanged += (s, connected) => Console.WriteLine($"Connection state: {(connected ? "connected" : "disconnected")}");
        system.ConfigurationManager.FetchConfigurationStatusChanged += (s, e) =>
        {
            // A status that carries a configuration ends the fetch, one with an error message
            // fails it, and any other status only reports progress.
            if (e.Configuration != null)
            {
                Console.WriteLine($"Fetch configuration: {e.Configuration.ACElements.Length} elements, server '{e.Configuration.ACServer.Name}'");
                fetched.TrySetResult(e.Configuration);
            }
            else if (e.ErrorMessage != null)
            {
                Console.WriteLine($"Fetch configuration failed: {e.ErrorMessage}");
                fetched.TrySetResult(null);
            }
            else
            {
                Console.WriteLine($"Fetch configuration: {e.Progress:P0} {e.Message}");
            }
        };
        system.StateManager.StatesChanged += (s, states) => Array.ForEach(states, Print);
        system.StateManager.StatesInvalidated += (s, e) => Console.WriteLine("States invalidated");
        system.EventManager.EventsOccurred += (s, events) =>
        {
            foreach (var acEvent in events)
            {
                // Events may arrive on another thread while Main reads this list near the end,
                // hence the lock on both sides.
                lock (eventIds) eventIds.Add(acEvent.Id);
                Console.WriteLine($"Event: {acEvent.EventTypeId} from {acEvent.SourceId}: {acEvent.Message}");
            }
        };
        system.CredentialHolderManager.CredentialHoldersChanged += (s, holders) =>
            Array.ForEach(holders, h => Console.WriteLine($"Credential holder changed: {h.Id} {h.Name}"));

        system.ConnectionManager.Connect();
        system.ConfigurationManager.StartFetchConfiguration();
        // Waits at most 20 seconds; a timeout is handled like a failed fetch and leaves the
        // configuration null.
        var configuration = fetched.Task.Wait(TimeSpan.FromSeconds(20)) ? fetched.Task.Result : null;
        if (configuration != null)
        {
            system.ConfigurationManager.ApplyConfiguration(configuration);
        }

        // Without a configuration the host knows no units; the door of the server stand-in's data
        // stands in for one.
        var units = configuration?.ACElements.OfType<ACUnit>().ToList() ?? [];
        var doorId = units.FirstOrDefault(u => u.InstanceTypeId == "T_Door")?.Id ?? "0x00C1000000000001";
        // With a configuration of server S and units U1 and U2 this gives S, U1, U2. Without one
        // the server id is null and filtered out, the list is empty, and DefaultIfEmpty leaves
        // just the door id.
        var stateIds = units.Select(u => u.Id).Prepend(configuration?.ACServer.Id).Where(id => id != null).DefaultIfEmpty(doorId).ToList();
        var states = system.StateManager.GetStates(stateIds).ToList();
        Console.WriteLine($"States asked for {stateIds.Count} ids, {states.Count} given");
        states.ForEach(Print);

        // The command goes to the door id even when no configuration arrived.
        var result = system.CommandManager.ExecuteCommand(doorId, "DC_Momentary");
        Console.WriteLine($"Command DC_Momentary on {doorId}: {(result.Success ? "done" : "failed: " + result.ErrorMessage)}");

        // An empty search text with at most 10 results; a null result is printed as such and the
        // fixed holder id below is used.
        var search = system.CredentialHolderManager.SearchCredentialHolders("", 10);
        Console.WriteLine(search == null ? "Credential holder search: no result" : $"Credential holder search: {string.Join(", ", search.Results.Select(r => r.Name))}{(search.SearchMore ? " and more" : "")}");
        var holderId = search?.Results.FirstOrDefault()?.Id ?? "0x00F1000000000001";
        var holder = system.CredentialHolderManager.GetCredentialHolder(holderId);
        Console.WriteLine(holder == null ? $"Credential holder {holderId}: none" : $"Credential holder {holderId}: {holder.Name}, {string.Join(", ", holder.Properties.Select(p => $"{p.Key}={p.Value}"))}");

        // The pause gives events caused by the command above time to arrive before the last event
        // id is taken.
        Thread.Sleep(2000);
        string alarmEventId;
        // The most recent event received is the one acknowledged; with no events a new Guid is
        // used, which matches no event received.
        lock (eventIds) alarmEventId = eventIds.LastOrDefault() ?? Guid.NewGuid().ToString();
        Console.WriteLine($"Operator acknowledges the alarm of event {alarmEventId}");
        repository.UpdateAlarmByOperator(alarmEventId, new ACAlarmUpdateRequest { State = 4 });

        // Shutdown runs in reverse order of setup: disconnect, a pause, then the system, then both
        // definitions.
        Thread.Sleep(3000);
        system.ConnectionManager.Disconnect();
        Thread.Sleep(1000);
        system.Close();
        acDefinition.Close();
        mipDefinition.Close();
        Console.WriteLine("Closed");
    }

    /// <summary>
    /// nonPublic lets this create types whose parameterless constructor is not public.
    /// </summary>
    private static T Create<T>(Assembly assembly) =>
        (T)Activator.CreateInstance(assembly.GetTypes().Single(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract), nonPublic: true);

    /// <summary>
    /// A state without type ids prints an empty list instead of failing on null.
    /// </summary>
    private static void Print(ACState state) =>
        Console.WriteLine($"State: {state.Id}: {string.Join(", ", state.StateTypeIds ?? [])} ({state.IconKey})");
}
