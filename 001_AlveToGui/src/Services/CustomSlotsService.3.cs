using AlveTo.Connector.Features;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Gui.Models.Settings.CustomSlots;
using AlveTo.Gui.Services.Interfaces;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using AlveTo.Connector;
using AlveTo.Connector.Models.Packets;


namespace AlveTo.Gui.Services
{
    public class CustomSlotsService
    {
        /// <summary>
        /// Presets are scanned in order and the first enabled one whose conditions all pass is
        /// used; an empty condition list passes. Returns null when none matches.
        /// </summary>
        public CysalixSlotsInit GetSlotsPreset(CysalixSlotsInit serverSlotsInit, CustomSlotData customSlotData,
            ISlotVariablesResolver parentVariablesResolver)
        {
            foreach (var preset in App.Current.SettingsService.CustomSlotsDataConfigurationModel.Presets)
            {
                if (!preset.IsEnabled) continue;

                var passedCondition = true;

                foreach (var condition in preset.Conditions)
                {
                    // Each saved condition is rebuilt as a SimpleConditionOperation and evaluated
                    // against the parent resolver; the first failure skips the preset.
                    if (!new SimpleConditionOperation()
                    {
                        Operation = condition.Operation, Value = condition.Value,
                        VariableName = condition.VariableName
                    }.Elevation(0, parentVariablesResolver))
                    {
                        passedCondition = false;
                        break;
                    }
                }

                if (!passedCondition)
                {
                    continue;
                }

                // A matching server-priority preset yields to any template field the server
                // already sent: the result is null and later presets are not tried.
                if (preset.IsServerPriority && (serverSlotsInit.TemplateHolder.Race != null ||
                                                serverSlotsInit.TemplateHolder.Handicap != null ||
                                                serverSlotsInit.TemplateHolder.PlayerName != null ||
                                                serverSlotsInit.TemplateHolder.LoadCounter != null ||
                                                serverSlotsInit.TemplateHolder.Team != null))
                {
                    return null;
                }

                // Indexed like VariableSources; a source that is neither web nor condition leaves
                // its slot null.
                var resolvers = new ISlotVariablesResolver[preset.VariableSources.Count];

                for (int i = 0; i < preset.VariableSources.Count; i++)
                {
                    if (preset.VariableSources[i] is WebVariableSourceModel webVariableSourceModel)
                    {
                        resolvers[i] = new WebVariableResolver(customSlotData, parentVariablesResolver,
                            App.Current.ConnectorService.Connector)
                        {
                            Prefix = webVariableSourceModel.Prefix,
                            SourceUrl = webVariableSourceModel.Url
                        };
                    }
                    else if (preset.VariableSources[i] is ConditionVariableSourceModel conditionVariableSourceModel)
                    {
                        // This dictionary instance is the one filled below, so entries added after
                        // assignment are visible through the resolver.
                        var conditionVariableResolver = new ConditionVariableResolver(parentVariablesResolver)
                        {
                            Prefix = conditionVariableSourceModel.Prefix,
                            Variables = new ConcurrentDictionary<string, AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver.ICondition>()
                        };
                        
                        resolvers[i] = conditionVariableResolver;

                        foreach (var cond in conditionVariableSourceModel.Variables)
                        {
                            // Only enum condition variables become entries; other kinds are
                            // skipped.
                            if (cond.Value is EnumConditionModel model)
                            {
                                var operations = new ConcurrentDictionary<SimpleConditionOperation, string>();
                                
                                conditionVariableResolver.Variables[cond.Key] = new EnumCondition()
                                {
                                    DefaultValue = model.DefaultValue, Operations = operations
                                };

                                // Fills the same dictionary already attached to the EnumCondition;
                                // TryAdd keeps the first value for a key equal to one already
                                // added.
                                model.Values.ForEach(value=>operations.TryAdd(new SimpleConditionOperation()
                                {
                                    Operation = value.Item1.Operation, Value = value.Item1.Value, VariableName = value.Item1.VariableName
                                }, value.Item2));
                            }
                        }
                    }
                }

                // Field names differ between the models: DownloadCounter maps to LoadCounter and
                // Nickname to PlayerName; the preset's DefaultValue fills unresolved variables.
                var result = new CysalixSlotsInit(customSlotData, parentVariablesResolver)
                {
                    TemplateHolder = new TemplateHolder()
                    {
                        Handicap = preset.SlotsTemplate.Handicap, LoadCounter = preset.SlotsTemplate.DownloadCounter,
                        PlayerName = preset.SlotsTemplate.Nickname, Team = preset.SlotsTemplate.Team,
                        Race = preset.SlotsTemplate.Race,
                    },
                    UndefinedValue = preset.DefaultValue, EnableUserTemplate = true,
                    Resolvers = resolvers
                };

                return result;
            }

            return null;
        }

        public DebuggerVariableProcessor CreateDebuggerInstance(string defaultValue)
        {
            return new DebuggerVariableProcessor(defaultValue);
        }

        #region DebuggerVariableProcessor class

        /// <summary>
        /// Debugger resolver: CORE variables are tried first, then each resolver in array order;
        /// the first non-null result wins.
        /// </summary>
        public sealed class DebuggerVariableProcessor : AbstractVariableProcessor, IDisposable
        {
            private DictionaryVariableResolver _coreVariableResolver = new DictionaryVariableResolver();
            private ISlotVariablesResolver[] _resolvers;


            public override string Prefix => "";


            public override CustomSlotDataVariableResolver.VariableResolversEnum Type =>
                CustomSlotDataVariableResolver.VariableResolversEnum.SERVER;


            public ISlotVariablesResolver CoreResolver => _coreVariableResolver;


            public override string DefaultValue { get; set; }


            public DebuggerVariableProcessor(string defaultValue)
            {
                DefaultValue = defaultValue;

                _coreVariableResolver.Updated += OnResolversVariablesUpdated;
            }


            private void OnResolversVariablesUpdated(ISlotVariablesResolver source, byte playerId)
            {
                Updated?.Invoke(source, playerId);
            }

            public void EmitPlayerEvent(byte playerId, PlayerStateType playerStateType)
            {
                PlayerStateChanged?.Invoke(playerId, playerStateType);
            }


            public void SetCoreVariables(IDictionary<string, string> variables)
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
                {
                    throw new InvalidOperationException($"{nameof(_resolvers)} already set");
                }

                _resolvers = (ISlotVariablesResolver[])slotVariablesResolvers.Clone();

                foreach (var resolver in _resolvers)
                {
                    resolver.Updated += OnResolversVariablesUpdated;
                }
            }


            public override event VariablesUpdatedDelegate Updated;
            public override event PlayerStateChange PlayerStateChanged;

            public override string ResolveVariable(byte playerId, string variableName)
            {
                // Upper-cased before any lookup; CORE keys are stored upper-case, so CORE names
                // match in any case, and other resolvers always receive upper-case names.
                variableName = variableName.ToUpper();

                var result = _coreVariableResolver.ResolveVariable(playerId, variableName);

                if (result != null)
                {
                    return result;
                }

                // Before SetResolvers only CORE is consulted; null when nothing resolves.
                if (_resolvers != null)
                {
                    foreach (var resolver in _resolvers)
                    {
                        if (result != null)
                        {
                            break;
                        }

                        result = resolver.ResolveVariable(playerId, variableName);
                    }
                }

                return result;
            }


            /// <summary>
            /// Keys must be distinct across CORE and all resolvers: Dictionary.Add throws
            /// ArgumentException on a duplicate.
            /// </summary>
            public override IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId)
            {
                var result = new Dictionary<string, string>();

                foreach (var variable in _coreVariableResolver.GetPlayerVariables(playerId))
                {
                    result.Add(variable.Key, variable.Value);
                }

                if (_resolvers != null)
                {
                    foreach (var resolver in _resolvers)
                    {
                        foreach (var customPlayerVariable in resolver.GetPlayerVariables(playerId))
                        {
                            result.Add(customPlayerVariable.Key, customPlayerVariable.Value);
                        }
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
                {
                    return;
                }

                foreach (var resolver in _resolvers)
                {
                    resolver.Updated -= OnResolversVariablesUpdated;
                    // The resolvers are made for this processor alone (the debugger's web resolvers)
                    (resolver as IDisposable)?.Dispose();
                }
            }
        }

        #endregion

        #region DictionaryVariableResolver class

        /// <summary>
        /// In-memory source behind the CORE_ names, e.g. "CORE_MAP" reads the stored key "MAP".
        /// </summary>
        private class DictionaryVariableResolver : ISlotVariablesResolver
        {
            public event VariablesUpdatedDelegate Updated;

            /// <summary>
            /// Replaces all stored variables. Keys are upper-cased, so two keys differing only in
            /// case throw ArgumentException. Updated always reports player id 1.
            /// </summary>
            public void SetVariables(IDictionary<string, string> variables)
            {
                _variables.Clear();

                foreach (var variable in variables)
                {
                    _variables.Add(variable.Key.ToUpper(), variable.Value);
                }

                Updated?.Invoke(this, 1);
            }
            
            
            public string Prefix { get; } = "CORE";
            public CustomSlotDataVariableResolver.VariableResolversEnum Type { get; } = CustomSlotDataVariableResolver.VariableResolversEnum.SERVER;


            public string ResolveVariable(byte playerId, string variableName)
            {
                // Names without the "CORE_" prefix are not handled here and give null.
                if (!variableName.StartsWith(Prefix + "_"))
                {
                    return null;
                }

                variableName = variableName.Substring(Prefix.Length + 1);
                variableName = variableName.ToUpper();

                // PLAYER_ID is always "1" whatever playerId is passed, and shadows a stored
                // PLAYER_ID key.
                if (variableName == "PLAYER_ID")
                {
                    return "1";
                }

                if (_variables.TryGetValue(variableName, out var result))
                {
                    return result;
                }

                return null;
            }


            /// <summary>
            /// Ignores playerId and re-adds the prefix, e.g. stored "MAP" is listed as "CORE_MAP";
            /// the fixed PLAYER_ID is not listed.
            /// </summary>
            public IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId)
            {
                var result = new Dictionary<string, string>();

                foreach (var variable in _variables)
                {
                    result.Add(Prefix + "_" + variable.Key, variable.Value);
                }

                return result;
            }


            private Dictionary<string, string> _variables = new Dictionary<string, string>();
        }

        #endregion
    }
}
