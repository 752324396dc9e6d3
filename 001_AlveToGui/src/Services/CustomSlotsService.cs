/*
 * Picks a slot preset from the saved settings and turns it into a new CysalixSlotsInit, and
 * provides a debugger processor that chains variable resolvers. GetSlotsPreset walks the presets
 * in stored order and tests each one's conditions against the parent resolver. It builds one
 * resolver per variable source and returns the first preset that qualifies, or null if none does.
 * DebuggerVariableProcessor puts an in-memory CORE resolver in front of a resolver array that can
 * be set once. It relays their Updated events, answers lookups with the first non-null value and
 * merges their variable listings. Callers create it, fill CORE with SetCoreVariables, call
 * SetResolvers at most once, and Dispose it to remove the subscriptions.
 */
using System;
using System.Collections.Concurrent;
using AlveTo.Connector;
using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Gui.Models.Settings.CustomSlots;
using CustomSlotDataVariableResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using ConditionResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;
using WebVariableResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.WebVariableResolver;
using ConditionVariableResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionVariableResolver;

namespace AlveTo.Gui.Services
{
    /// <summary>
    /// Holds no state: each call reads the current settings and connector from App.Current and
    /// builds new objects.
    /// </summary>
    public class CustomSlotsService
    {
        /// <summary>
        /// Never changes serverSlotsInit; its TemplateHolder is read only to decide whether a
        /// server-priority preset may apply. A preset with an empty Conditions list always passes
        /// the condition check.
        /// </summary>
        public CysalixSlotsInit GetSlotsPreset(CysalixSlotsInit serverSlotsInit, CustomSlotData customSlotData, ISlotVariablesResolver parentVariablesResolver)
        {
            foreach (var preset in App.Current.SettingsService.CustomSlotsDataConfigurationModel.Presets)
            {
                if (!preset.IsEnabled)
                    continue;

                bool validConditions = true;
                foreach (var conditionModel in preset.Conditions)
                {
                    // Each saved condition is rebuilt as a SimpleConditionOperation and evaluated
                    // against the parent resolver; the first failure skips the preset.
                    var conditionOperation = new ConditionResolver.SimpleConditionOperation();
                    {
                        conditionOperation.Operation = conditionModel.Operation;
                        conditionOperation.Value = conditionModel.Value;
                        conditionOperation.VariableName = conditionModel.VariableName;
                    };
                    // Runs in list order and stops at the first false, so conditions after a
                    // failing one are never evaluated.
                    if (!conditionOperation.Evaluate(0, parentVariablesResolver))
                    { validConditions = false; break; }
                }
                if (validConditions)
                {
                    // Because && binds tighter than ||, this reads as "not server priority, or all
                    // five server template fields are null". A server-priority preset is skipped
                    // if the server sent any template field, and the outer loop then goes on to
                    // later presets instead of returning.
                    if (!preset.IsServerPriority || serverSlotsInit.TemplateHolder.Race == null && serverSlotsInit.TemplateHolder.Handicap == null && serverSlotsInit.TemplateHolder.PlayerName == null && serverSlotsInit.TemplateHolder.LoadCounter == null && serverSlotsInit.TemplateHolder.Team == null)
                    {
                        // Indexed like VariableSources; a source that is neither web nor condition leaves
                        // its slot null.
                        var resolvers = new ISlotVariablesResolver[preset.VariableSources.Count];

                        for (int i = 0; i < preset.VariableSources.Count; ++i)
                        {
                            if (preset.VariableSources[i] is WebVariableSourceModel web)
                            {
                                // Each web source gets its own resolver with the connector passed
                                // in; Prefix and SourceUrl are copied from the model as they
                                // stand.
                                resolvers[i] = new WebVariableResolver(customSlotData, parentVariablesResolver, App.Current.ConnectorService.Connector)
                                {
                                    Prefix = web.Prefix,
                                    SourceUrl = web.Url
                                };
                            }
                            else if (preset.VariableSources[i] is ConditionVariableSourceModel condition)
                            {
                                // This dictionary instance is the one filled below, so entries added after
                                // assignment are visible through the resolver.
                                ConditionVariableResolver conditionVariableResolver = new ConditionVariableResolver(customSlotData, parentVariablesResolver)
                                {
                                    Prefix = condition.Prefix,
                                    Variables = new ConcurrentDictionary<string, ConditionResolver.ICondition>(),
                                };
                                // Stored before its Variables are filled; the fill below mutates
                                // the same object, so the stored slot ends up complete.
                                resolvers[i] = conditionVariableResolver;

                                // Enumerates the source's variables in their collection order.
                                // Each key becomes one entry in the resolver's dictionary.
                                foreach (var conditionKeyValuePair in condition.Variables)
                                {
                                    // Only enum condition variables become entries; other kinds are
                                    // skipped.
                                    if (conditionKeyValuePair.Value is EnumConditionModel enumConditionModel)
                                    {
                                        // Built with only its default; its operations are added
                                        // below, one per stored value.
                                        ConditionResolver.EnumCondition enumCondition = new ConditionResolver.EnumCondition
                                        {
                                            DefaultValue = enumConditionModel.DefaultValue
                                        };
                                        // Assigned through the indexer, so a key that is already
                                        // present is replaced and the last one written wins.
                                        conditionVariableResolver.Variables[conditionKeyValuePair.Key] = enumCondition;
                                        // Operations are added in the order of the Values list,
                                        // each pairing a rebuilt condition (Item1) with Item2. Any
                                        // order-dependent choice made later by EnumCondition
                                        // follows this list order.
                                        enumConditionModel.Values.ForEach(value =>
                                            enumCondition.AddOperation(
                                                new ConditionResolver.SimpleConditionOperation()
                                                {
                                                    Operation = value.Item1.Operation,
                                                    Value = value.Item1.Value,
                                                    VariableName = value.Item1.VariableName
                                                },
                                                value.Item2)
                                        );
                                    }
                                }
                            }
                        }

                        // Field names differ between the models: DownloadCounter maps to LoadCounter and
                        // Nickname to PlayerName; the preset's DefaultValue fills unresolved variables.
                        return new CysalixSlotsInit(customSlotData, parentVariablesResolver)
                        {
                            TemplateHolder = new TemplateHolder
                            {
                                Handicap = preset.SlotsTemplate.Handicap,
                                LoadCounter = preset.SlotsTemplate.DownloadCounter,
                                PlayerName = preset.SlotsTemplate.Nickname,
                                Team = preset.SlotsTemplate.Team,
                                Race = preset.SlotsTemplate.Race
                            },
                            UndefinedValue = preset.DefaultValue,
                            EnableUserTemplate = true,
                            Resolvers = resolvers,
                        };
                    }
                }
            }

            // Reached when the list is empty, or when every preset is disabled, fails a condition,
            // or is blocked by server priority.
            return null;
        }

        /// <summary>
        /// Returns a new, independent processor on each call; the caller owns it and should Dispose
        /// it to release the event subscriptions.
        /// </summary>
        public DebuggerVariableProcessor CreateDebuggerInstance(string defaultValue)
        {
            return new DebuggerVariableProcessor(defaultValue);
        }

        #region Nested types

        /// <summary>
        /// Debugger resolver: CORE variables are tried first, then each resolver in array order;
        /// the first non-null result wins.
        /// </summary>
        public sealed class DebuggerVariableProcessor : AbstractVariableProcessor, IDisposable
        {
            /// <summary>
            /// Created per processor and subscribed in the constructor. It answers only names that
            /// begin with "CORE_".
            /// </summary>
            private DictionaryVariableResolver _coreVariableResolver = new DictionaryVariableResolver();
            /// <summary>
            /// Stays null until SetResolvers runs. Lookups, listings and Dispose all check for this
            /// state.
            /// </summary>
            private ISlotVariablesResolver[] _resolvers;

            /// <summary>
            /// Raised only by forwarding from CORE or from a registered resolver, never directly by
            /// this class.
            /// </summary>
            public override event VariablesUpdatedDelegate Updated;
            /// <summary>
            /// Raised only when EmitPlayerEvent is called.
            /// </summary>
            public override event PlayerStateChange PlayerStateChanged;

            public override string Prefix => "";
            public override CustomSlotDataVariableResolver.VariableResolversEnum Type => CustomSlotDataVariableResolver.VariableResolversEnum.Unknown;
            public ISlotVariablesResolver CoreResolver => _coreVariableResolver;
            public override string DefaultValue { get; set; }

            public DebuggerVariableProcessor(string defaultValue)
            {
                DefaultValue = defaultValue;
                _coreVariableResolver.Updated += OnResolversVariablesUpdated;
            }

            /// <summary>
            /// Passes the original source through rather than this processor, so listeners can tell
            /// which resolver changed. CORE updates arrive with the dictionary resolver as source
            /// and player id 1.
            /// </summary>
            private void OnResolversVariablesUpdated(ISlotVariablesResolver source, byte playerId)
            {
                Updated?.Invoke(source, playerId);
            }

            /// <summary>
            /// Lets the caller simulate a player state change for anything subscribed to
            /// PlayerStateChanged.
            /// </summary>
            public void EmitPlayerEvent(byte playerId, PlayerStateType playerStateType)
            {
                PlayerStateChanged?.Invoke(playerId, playerStateType);
            }

            /// <summary>
            /// Replaces the whole CORE set rather than merging. Listeners then get one Updated,
            /// relayed through OnResolversVariablesUpdated.
            /// </summary>
            public void SetCoreVariables(System.Collections.Generic.IDictionary<string, string> variables)
            {
                _coreVariableResolver.SetVariables(variables);
            }

            /// <summary>
            /// Allowed only once. The array is cloned so later changes to the caller's array do not
            /// alter lookup order; Dispose undoes the subscriptions made here and disposes the resolvers.
            /// </summary>
            public void SetResolvers(ISlotVariablesResolver[] slotVariablesResolvers)
            {
                if (_resolvers != null)
                    throw new InvalidOperationException("_resolvers already set");
                // A shallow copy: the array is new, but the resolver objects are the same ones the
                // caller passed and are disposed by Dispose.
                _resolvers = (ISlotVariablesResolver[])slotVariablesResolvers.Clone();
                foreach (var slotVariablesResolver in _resolvers)
                {
                    slotVariablesResolver.Updated += OnResolversVariablesUpdated;
                }
            }

            /// <summary>
            /// Example: "core_map" becomes "CORE_MAP", which CORE answers from its stored "MAP".
            /// "web_x" becomes "WEB_X"; CORE returns null for it, so the resolvers are asked in
            /// array order.
            /// </summary>
            public override string ResolveVariable(byte playerId, string variableName)
            {
                // Upper-cased before any lookup; CORE keys are stored upper-case, so CORE names
                // match in any case, and other resolvers always receive upper-case names.
                variableName = variableName.ToUpper();

                string result = _coreVariableResolver.ResolveVariable(playerId, variableName);
                if (result == null)
                {
                    // Before SetResolvers only CORE is consulted; null when nothing resolves.
                    if (_resolvers != null)
                    {
                        foreach (var slotVariablesResolver in _resolvers)
                        {
                            // Checked before each call, so once a resolver answers, the ones after
                            // it are never queried.
                            if (result != null)
                                break;
                            result = slotVariablesResolver.ResolveVariable(playerId, variableName);
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Keys must be distinct across CORE and all resolvers: Dictionary.Add throws
            /// ArgumentException on a duplicate.
            /// </summary>
            public override System.Collections.Generic.IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId)
            {
                // CORE entries go in first, then each resolver's entries in array order. A clash
                // at any point throws before the dictionary is returned.
                var result = new System.Collections.Generic.Dictionary<string, string>();

                foreach (var variable in _coreVariableResolver.GetPlayerVariables(playerId))
                    result.Add(variable.Key, variable.Value);

                if (_resolvers != null)
                {
                    foreach (var slotVariablesResolver in _resolvers)
                    {
                        foreach (var variable in slotVariablesResolver.GetPlayerVariables(playerId))
                            result.Add(variable.Key, variable.Value);
                    }
                }

                return result;
            }

            /// <summary>
            /// Handles the state before SetResolvers, when only the CORE subscription exists.
            /// </summary>
            public void Dispose()
            {
                _coreVariableResolver.Updated -= OnResolversVariablesUpdated;
                if (_resolvers == null)
                    return;
                foreach (var slotVariablesResolver in _resolvers)
                {
                    slotVariablesResolver.Updated -= OnResolversVariablesUpdated;
                    // The resolvers are made for this processor alone (the debugger's web resolvers)
                    (slotVariablesResolver as IDisposable)?.Dispose();
                }
            }
        }

        /// <summary>
        /// In-memory source behind the CORE_ names, e.g. "CORE_MAP" reads the stored key "MAP".
        /// </summary>
        private class DictionaryVariableResolver : ISlotVariablesResolver
        {
            /// <summary>
            /// Raised only from SetVariables, never from a lookup.
            /// </summary>
            public event VariablesUpdatedDelegate Updated;

            /// <summary>
            /// Keys are held upper-cased and without the "CORE_" prefix, e.g. "MAP".
            /// </summary>
            private System.Collections.Generic.Dictionary<string, string> _variables = new System.Collections.Generic.Dictionary<string, string>();

            /// <summary>
            /// Replaces all stored variables. Keys are upper-cased, so two keys differing only in
            /// case throw ArgumentException. Updated always reports player id 1.
            /// </summary>
            public void SetVariables(System.Collections.Generic.IDictionary<string, string> variables)
            {
                // If Add throws on a case-only duplicate, the dictionary is left with the entries
                // added so far and Updated is not raised.
                _variables.Clear();
                foreach (var kv in variables)
                    _variables.Add(kv.Key.ToUpper(), kv.Value);

                Updated?.Invoke(this, 1);
            }
            public string Prefix => "CORE";
            public CustomSlotDataVariableResolver.VariableResolversEnum Type => CustomSlotDataVariableResolver.VariableResolversEnum.Unknown;

            /// <summary>
            /// The prefix test is case-sensitive, so "core_map" gives null here. The remainder is
            /// upper-cased afterwards, so "CORE_map" still finds "MAP". playerId is ignored: every
            /// player sees the same stored values.
            /// </summary>
            public string ResolveVariable(byte playerId, string variableName)
            {
                // Names without the "CORE_" prefix are not handled here and give null.
                if (!variableName.StartsWith(Prefix + "_"))
                    return null;
                variableName = variableName.Substring(Prefix.Length + 1);
                variableName = variableName.ToUpper();
                // PLAYER_ID is always "1" whatever playerId is passed, and shadows a stored
                // PLAYER_ID key.
                if (variableName == "PLAYER_ID")
                    return 1.ToString();

                string result;
                if (_variables.TryGetValue(variableName, out result))
                    return result;
                return null;
            }

            /// <summary>
            /// Ignores playerId and re-adds the prefix, e.g. stored "MAP" is listed as "CORE_MAP";
            /// the fixed PLAYER_ID is not listed.
            /// </summary>
            public System.Collections.Generic.IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId)
            {
                // Builds a new dictionary on each call, so changes the caller makes to it do not
                // reach the stored variables.
                var result = new System.Collections.Generic.Dictionary<string, string>();
                foreach (var value in _variables)
                    result.Add(Prefix + "_" + value.Key, value.Value);

                return result;
            }
        }
        
        #endregion
    }
}
