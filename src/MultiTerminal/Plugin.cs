/*
 * Lets several players sit at the ship terminal at once by patching the game's terminal,
 * interaction-trigger and round classes with Harmony. On every client, prefix/finalizer pairs
 * briefly clear the terminal trigger's isPlayingSpecialAnimation flag so the local player can
 * hover and interact while someone else is seated, then set it back. Other prefix/finalizer pairs
 * keep the local player's own lock fields intact across remote enter and leave client RPCs. On the
 * host, a set of player indices is filled and emptied from the trigger's server RPCs, and the
 * terminal is broadcast as free only once that set is empty. A hand-applied prefix for the
 * optional extension add-on skips its node sync while the terminal is busy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using GameNetcodeStuff;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

namespace MultiTerminal;

/// <summary>
/// Awake sets Log and BoundConfig before patching, because every patch reads
/// Plugin.BoundConfig.Enabled.Value when it runs.
/// </summary>
[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
[BepInDependency("kestrel.TerminalStuff", BepInDependency.DependencyFlags.SoftDependency)]
public sealed class Plugin : BaseUnityPlugin
{
    internal static ManualLogSource Log { get; private set; }
    internal static PluginConfig BoundConfig { get; private set; }

    private void Awake()
    {
        Log = Logger;
        BoundConfig = new PluginConfig(Config);

        Harmony harmony = new Harmony(MyPluginInfo.PLUGIN_GUID);
        // PatchAll with a type applies only the attribute-marked methods in TerminalPatches; the
        // extension patch is applied by hand because its target type may not be loaded.
        harmony.PatchAll(typeof(TerminalPatches));
        TerminalPatches.ApplyOptionalCompatPatches(harmony);

        Log.LogInfo($"Plugin {MyPluginInfo.PLUGIN_GUID} v{MyPluginInfo.PLUGIN_VERSION} is loaded!");
    }
}

internal sealed class PluginConfig
{
    public ConfigEntry<bool> Enabled { get; }

    public PluginConfig(ConfigFile cfg)
    {
        // Creates or reads the entry in the "General" section with a default of true; patches read
        // Value on each call rather than caching it.
        Enabled = cfg.Bind("General", "Enabled", true,
            "Allow multiple players to access the ship terminal at the same time.");
    }
}

[HarmonyPatch]
internal static class TerminalPatches
{
    // Lets us reach Terminal's private terminalTrigger field.
    private static readonly AccessTools.FieldRef<Terminal, InteractTrigger> TriggerOf =
        AccessTools.FieldRefAccess<Terminal, InteractTrigger>("terminalTrigger");

    /// <summary>
    /// Resolved by reflection; if it is not found it stays null, IsExecutingRpc then always returns
    /// false, and every RPC-gated patch lets the original run.
    /// </summary>
    private static readonly FieldInfo RpcExecStageField = AccessTools.Field(typeof(NetworkBehaviour), "__rpc_exec_stage");
    /// <summary>
    /// The field's enum value 0, boxed so it can be passed to SetValue; null when the field was not
    /// found.
    /// </summary>
    private static readonly object RpcExecStageNone =
        RpcExecStageField != null ? Enum.ToObject(RpcExecStageField.FieldType, 0) : null;

    /// <summary>
    /// Indices into StartOfRound.allPlayerScripts of players the host counts as at the terminal;
    /// only the server-side patches change it, and a repeated enter adds the index once.
    /// </summary>
    private static readonly HashSet<int> ActiveServerUsers = new HashSet<int>();

    // Cached Terminal lookup.
    private static Terminal cachedTerminal;

    /// <summary>
    /// Unity's null check also treats a destroyed terminal as null, so a stale cache triggers a new
    /// search; while no terminal exists, every access searches again.
    /// </summary>
    private static Terminal Terminal
    {
        get
        {
            if (cachedTerminal == null)
            {
                cachedTerminal = UnityEngine.Object.FindObjectOfType<Terminal>();
            }

            return cachedTerminal;
        }
    }

    private static InteractTrigger TerminalTrigger
    {
        get
        {
            Terminal terminal = Terminal;
            return terminal != null ? TriggerOf(terminal) : null;
        }
    }

    private static PlayerControllerB LocalPlayer => GameNetworkManager.Instance != null
        ? GameNetworkManager.Instance.localPlayerController
        : null;

    private static bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;

    /// <summary>
    /// The null guard matters: with no terminal, TerminalTrigger is null and a null trigger would
    /// otherwise compare equal.
    /// </summary>
    private static bool IsTerminalTrigger(InteractTrigger trigger)
    {
        return trigger != null && trigger == TerminalTrigger;
    }

    private static bool IsExecutingRpc(NetworkBehaviour behaviour)
    {
        // True only when the field resolved and its value converts to 1.
        return RpcExecStageField != null && Convert.ToInt32(RpcExecStageField.GetValue(behaviour)) == 1;
    }

    /// <summary>
    /// Removes indices that are negative, past the array, null, not player-controlled or dead; with
    /// four player scripts, index 5 is dropped. With no round or no player array the whole set is
    /// cleared.
    /// </summary>
    private static void PruneInactiveUsers()
    {
        StartOfRound round = StartOfRound.Instance;
        if (round == null || round.allPlayerScripts == null)
        {
            ActiveServerUsers.Clear();
            return;
        }

        ActiveServerUsers.RemoveWhere(id =>
            id < 0 ||
            id >= round.allPlayerScripts.Length ||
            round.allPlayerScripts[id] == null ||
            !round.allPlayerScripts[id].isPlayerControlled ||
            round.allPlayerScripts[id].isPlayerDead);
    }

    [HarmonyPatch(typeof(Terminal), "Start")]
    [HarmonyPostfix]
    private static void OnTerminalStart(Terminal __instance)
    {
        // A new terminal instance replaces the cache and starts with no tracked users.
        cachedTerminal = __instance;
        ActiveServerUsers.Clear();
    }

    [HarmonyPatch(typeof(StartOfRound), "Start")]
    [HarmonyPostfix]
    private static void OnRoundStart()
    {
        ActiveServerUsers.Clear();
    }

    [HarmonyPatch(typeof(PlayerControllerB), "InteractTriggerUseConditionsMet")]
    [HarmonyPatch(typeof(PlayerControllerB), "SetHoverTipAndCurrentInteractTrigger")]
    [HarmonyPriority(Priority.First)]
    [HarmonyPrefix]
    private static void LookPastTheSeat(out InteractTrigger __state)
    {
        __state = null;
        if (!Plugin.BoundConfig.Enabled.Value)
        {
            return;
        }

        InteractTrigger trigger = TerminalTrigger;
        PlayerControllerB player = LocalPlayer;
        if (trigger != null && trigger.isPlayingSpecialAnimation)
        {
            // The flag is left alone when the local player is the one seated, so their own seat
            // keeps the game's normal behaviour.
            if (player == null || (!player.inTerminalMenu && !player.inSpecialMenu))
            {
                trigger.isPlayingSpecialAnimation = false;
                __state = trigger;
            }
        }
    }

    [HarmonyPatch(typeof(PlayerControllerB), "InteractTriggerUseConditionsMet")]
    [HarmonyPatch(typeof(PlayerControllerB), "SetHoverTipAndCurrentInteractTrigger")]
    [HarmonyPriority(Priority.Last)]
    [HarmonyFinalizer]
    private static void PutTheSeatBack(InteractTrigger __state)
    {
        // A finalizer runs even if the original throws, so a cleared flag is always set back.
        if (__state != null)
        {
            __state.isPlayingSpecialAnimation = true;
        }
    }

    [HarmonyPatch(typeof(InteractTrigger), nameof(InteractTrigger.Interact))]
    [HarmonyPriority(Priority.First)]
    [HarmonyPrefix]
    private static void InteractLookPastTheSeat(InteractTrigger __instance, Transform playerTransform, out InteractTrigger __state)
    {
        __state = null;
        if (!Plugin.BoundConfig.Enabled.Value
            || !IsTerminalTrigger(__instance)
            || !__instance.isPlayingSpecialAnimation)
        {
            return;
        }

        PlayerControllerB local = LocalPlayer;
        PlayerControllerB caller = playerTransform != null ? playerTransform.GetComponent<PlayerControllerB>() : null;
        if (local == null || caller != local || local.inTerminalMenu || local.inSpecialMenu || local.isPlayerDead)
        {
            return;
        }

        __instance.isPlayingSpecialAnimation = false;
        __state = __instance;
    }

    [HarmonyPatch(typeof(InteractTrigger), nameof(InteractTrigger.Interact))]
    [HarmonyPriority(Priority.Last)]
    [HarmonyFinalizer]
    private static void InteractPutTheSeatBack(InteractTrigger __state)
    {
        if (__state != null)
        {
            __state.isPlayingSpecialAnimation = true;
        }
    }

    /// <summary>
    /// Snapshot of the three lock fields that RestoreTriggerLock writes back after a client RPC.
    /// </summary>
    private sealed class TriggerLockState
    {
        public Transform LockedPlayer { get; }
        public PlayerControllerB PlayerScript { get; }
        public int PlayerUsingId { get; }

        public TriggerLockState(Transform lockedPlayer, PlayerControllerB playerScript, int playerUsingId)
        {
            LockedPlayer = lockedPlayer;
            PlayerScript = playerScript;
            PlayerUsingId = playerUsingId;
        }
    }

    /// <summary>
    /// Succeeds only when the feature is on, the trigger is the terminal's, the local player is in
    /// a menu, and the trigger is locked to the local player's transform.
    /// </summary>
    private static bool TryCaptureLocalLock(InteractTrigger trigger, out TriggerLockState state)
    {
        state = null;
        if (!Plugin.BoundConfig.Enabled.Value || !IsTerminalTrigger(trigger))
        {
            return false;
        }

        PlayerControllerB local = LocalPlayer;
        if (local == null || (!local.inTerminalMenu && !local.inSpecialMenu) || trigger.lockedPlayer != local.transform)
        {
            return false;
        }

        state = new TriggerLockState(trigger.lockedPlayer, trigger.playerScriptInSpecialAnimation, trigger.playerUsingId);
        return true;
    }

    private static void RestoreTriggerLock(InteractTrigger trigger, TriggerLockState state)
    {
        if (state == null)
        {
            return;
        }

        // Besides the snapshot, the flag is forced to true, since the local player is still
        // seated.
        trigger.isPlayingSpecialAnimation = true;
        trigger.lockedPlayer = state.LockedPlayer;
        trigger.playerScriptInSpecialAnimation = state.PlayerScript;
        trigger.playerUsingId = state.PlayerUsingId;
    }

    [HarmonyPatch(typeof(InteractTrigger), nameof(InteractTrigger.UpdateUsedByPlayerClientRpc))]
    [HarmonyPrefix]
    private static void PreserveLocalLockOnEnter(InteractTrigger __instance, out TriggerLockState __state)
    {
        if (TryCaptureLocalLock(__instance, out __state))
        {
            // On enter, lockedPlayer is cleared so the original RPC runs without the local lock;
            // the finalizer then restores the captured values.
            __instance.lockedPlayer = null;
        }
    }

    [HarmonyPatch(typeof(InteractTrigger), nameof(InteractTrigger.UpdateUsedByPlayerClientRpc))]
    [HarmonyFinalizer]
    private static void RestoreLocalLockOnEnter(InteractTrigger __instance, TriggerLockState __state)
    {
        RestoreTriggerLock(__instance, __state);
    }

    [HarmonyPatch(typeof(InteractTrigger), nameof(InteractTrigger.StopUsingClientRpc))]
    [HarmonyPrefix]
    private static void PreserveLocalLockOnLeave(InteractTrigger __instance, out TriggerLockState __state)
    {
        // On leave, the lock is only captured, not cleared, before the original runs.
        TryCaptureLocalLock(__instance, out __state);
    }

    [HarmonyPatch(typeof(InteractTrigger), nameof(InteractTrigger.StopUsingClientRpc))]
    [HarmonyFinalizer]
    private static void RestoreLocalLockOnLeave(InteractTrigger __instance, TriggerLockState __state)
    {
        RestoreTriggerLock(__instance, __state);
    }

    [HarmonyPatch(typeof(InteractTrigger), nameof(InteractTrigger.UpdateUsedByPlayerServerRpc))]
    [HarmonyPostfix]
    private static void TrackTerminalEnterServer(InteractTrigger __instance, int playerNum)
    {
        // Entries are added only while the feature is on; the leave postfix below has no such
        // check, so removals still happen when it is off.
        if (Plugin.BoundConfig.Enabled.Value && IsServer && IsExecutingRpc(__instance) && IsTerminalTrigger(__instance))
        {
            ActiveServerUsers.Add(playerNum);
        }
    }

    [HarmonyPatch(typeof(InteractTrigger), nameof(InteractTrigger.StopUsingServerRpc))]
    [HarmonyPostfix]
    private static void TrackTerminalLeaveServer(InteractTrigger __instance, int playerUsing)
    {
        if (IsServer && IsExecutingRpc(__instance) && IsTerminalTrigger(__instance))
        {
            ActiveServerUsers.Remove(playerUsing);
        }
    }

    [HarmonyPatch(typeof(Terminal), nameof(Terminal.SetTerminalInUseServerRpc))]
    [HarmonyPriority(Priority.Last)]
    [HarmonyPrefix]
    private static bool HandleTerminalInUseServer(Terminal __instance, bool inUse)
    {
        // Priority.Last lets other prefixes run first; returning false skips the original. It
        // passes through when the feature is off, off the server, or outside the executing RPC
        // stage.
        if (!Plugin.BoundConfig.Enabled.Value || !IsServer || !IsExecutingRpc(__instance))
        {
            return true;
        }

        PruneInactiveUsers();

        // A true request is always broadcast; a false one only when no tracked users remain after
        // pruning. With players 0 and 2 tracked, a false request is dropped; once both are gone,
        // the next false request frees the terminal.
        if (inUse)
        {
            __instance.SetTerminalInUseClientRpc(true);
        }
        else if (ActiveServerUsers.Count == 0)
        {
            __instance.SetTerminalInUseClientRpc(false);
        }

        return false;
    }

    [HarmonyPatch(typeof(StartOfRound), nameof(StartOfRound.OnPlayerDC))]
    [HarmonyPostfix]
    private static void CleanupDisconnectedPlayer(int playerObjectNumber)
    {
        if (!IsServer)
        {
            return;
        }

        // Prune runs after the removal, so other dead or departed players are also cleared before
        // the set is checked for emptiness.
        bool removed = ActiveServerUsers.Remove(playerObjectNumber);
        PruneInactiveUsers();

        // Free is broadcast only when this player had been tracked, nobody is left, and the
        // terminal is still marked in use.
        if (removed && ActiveServerUsers.Count == 0)
        {
            Terminal terminal = Terminal;
            if (terminal != null && terminal.placeableObject != null && terminal.placeableObject.inUse)
            {
                terminal.SetTerminalInUseClientRpc(false);
            }
        }
    }

    /// <summary>
    /// Optional compat with TerminalStuff. Skips its NetHandler.SyncNodesRpc while the terminal is in use
    /// or the local player is at the terminal.
    /// </summary>
    internal static void ApplyOptionalCompatPatches(Harmony harmony)
    {
        // Looked up by name, so when the extension add-on is absent nothing is patched and no
        // error is raised.
        Type netHandlerType = AccessTools.TypeByName("TerminalStuff.Networking.NetHandler");
        if (netHandlerType == null)
        {
            return;
        }

        MethodInfo syncNodes = AccessTools.Method(netHandlerType, "SyncNodesRpc");
        MethodInfo skip = AccessTools.Method(typeof(TerminalPatches), nameof(SkipTerminalStuffNodeSyncWhileInUse));
        if (syncNodes != null && skip != null)
        {
            harmony.Patch(syncNodes, prefix: new HarmonyMethod(skip));
            Plugin.Log.LogInfo("Applied compatibility patch for kestrelsTerminalStuff (NetHandler.SyncNodesRpc).");
        }
    }

    /// <summary>
    /// Returns false to skip the node sync while the terminal is in use or the local player is in a
    /// menu; it runs only in the executing RPC stage.
    /// </summary>
    private static bool SkipTerminalStuffNodeSyncWhileInUse(NetworkBehaviour __instance)
    {
        if (!Plugin.BoundConfig.Enabled.Value || !IsExecutingRpc(__instance))
        {
            return true;
        }

        Terminal terminal = Terminal;
        PlayerControllerB player = LocalPlayer;
        if ((terminal != null && terminal.terminalInUse) || (player != null && (player.inTerminalMenu || player.inSpecialMenu)))
        {
            // Before skipping, the stage field is set back to its zero value, only when both the
            // field and that value were resolved.
            if (RpcExecStageField != null && RpcExecStageNone != null)
            {
                RpcExecStageField.SetValue(__instance, RpcExecStageNone);
            }

            return false;
        }

        return true;
    }
}
