/*
 * Adds a chosen plugin preset to the open project. AddPlugin picks a handler by plugin type. Each
 * handler finds its targets (selected video or audio events, overlapping event pairs, a selected
 * video track, or the cursor position) and makes its changes inside one named undo block.
 * Transition targets come from CollectTransitionPairs, which uses HasOverlap to decide which
 * neighbouring events meet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CalsaVel.Vegas.PluginManager.Model;
using CalsaVel.Vegas.PluginManager.Wrapper;

namespace CalsaVel.Vegas.PluginManager.Details
{
    internal class PluginHandler
    {
        /// <summary>
        /// Sole state: every project read and change in this class goes through it.
        /// </summary>
        private TimelineHandler _timelineHandler;

        public PluginHandler(TimelineHandler timelineHandler)
        {
            _timelineHandler = timelineHandler;
        }

        public void AddPlugin(PluginInfo pluginInfo)
        {
            // Uses the first preset, so Presets must not be empty; First throws otherwise.
            AddPlugin(pluginInfo.Presets.First());
        }

        public void AddPlugin(EffectPresetInfo presetInfo)
        {
            // Chooses by comparing the type to the fixed PluginTypes values, one Add method per
            // type.
            var addPluginFund = SelectPluginAddFunction(presetInfo.PluginInfo.Type);
            addPluginFund(presetInfo);
        }

        private Action<EffectPresetInfo> SelectPluginAddFunction(PluginTypeInfo type)
        {
            if (type == PluginTypes.VideoFX)
                return AddVideoFX;

            if (type == PluginTypes.AudioFX)
                return AddAudioFX;

            if (type == PluginTypes.Transition)
                return AddTransition;

            if (type == PluginTypes.Generator)
                return AddGenerator;

            if (type == PluginTypes.Compositor)
                return AddCompositor;

            return null;
        }

        /// <summary>
        /// Plugins whose ID is listed here get ApplyBeforePanCrop set when added as video effects.
        /// Matching is an exact, case-sensitive comparison of the whole ID, braces included.
        /// </summary>
        private bool IsPrePanCrop(PluginInfo pluginInfo)
        {
            switch (pluginInfo.ID)
            {
                case "{Svfx:com.vegascreativesoftware:autoframe}":
                case "{Svfx:com.vegascreativesoftware:Upscale}":
                case "{Svfx:com.vegascreativesoftware:MotionTracker}":
                case "{Svfx:com.sonycreativesoftware:smart_upscale}":
                case "{Svfx:com.sonycreativesoftware:smart_zoom}":
                    return true;

                default:
                    return false;
            }
        }

        private void AddVideoFX(EffectPresetInfo presetInfo)
        {
            var pluginInfo = presetInfo.PluginInfo;
            // The query is lazy, so Any, the loop and Last each evaluate it again.
            var targetEvents = _timelineHandler
                .Tracks.Events().Selected().Video();
            
            // Returning here means no undo block is created when no video event is selected.
            if (!targetEvents.Any())
                return;

            using (_timelineHandler.CreateUndoBlock($"Add Effect: {pluginInfo.Name}, {presetInfo.Name}"))
            {
                foreach (var targetEvent in targetEvents)
                {
                    var effect = targetEvent.AddEffect(pluginInfo.PluginNode);
                    effect.Preset = presetInfo.Name;
                    effect.ApplyBeforePanCrop = IsPrePanCrop(pluginInfo);
                }
            }

            // Runs after the undo block is closed and shows only the last target's effect UI.
            targetEvents.Last().OpenVideoEffectUI();
        }
        private void AddAudioFX(EffectPresetInfo presetInfo)
        {
            var pluginInfo = presetInfo.PluginInfo;
            var targetEvents = _timelineHandler
                .Tracks.Events().Selected().Audio();
            if (!targetEvents.Any())
                return;

            using (_timelineHandler.CreateUndoBlock($"Add Effect: {pluginInfo.Name}, {presetInfo.Name}"))
            {
                foreach (var targetEvent in targetEvents)
                {
                    var effect = targetEvent.AddEffect(pluginInfo.PluginNode);
                    effect.Preset = presetInfo.Name;
                }
            }

            targetEvents.Last().OpenAudioEffectUI();
        }
        
        private void AddTransition(EffectPresetInfo presetInfo)
        {
            // Only video tracks holding at least one selected event are searched.
            var videoTracks = _timelineHandler
                .Tracks.Video().ContainsSelectedEvents();

            // ToList runs the pair iterator once, so the emptiness check and ApplyTransition see
            // the same pairs.
            var transitionPairs = CollectTransitionPairs(videoTracks).ToList();

            if (!transitionPairs.Any())
                return;

            using (_timelineHandler.CreateUndoBlock($"Add Transition: {presetInfo.PluginInfo.Name}, {presetInfo.Name}"))
            {
                ApplyTransition(transitionPairs, presetInfo);
            }
        }
        /// <summary>
        /// With exactly one selected event, that event is paired with its start-ordered neighbours
        /// among all events on its track. With several selected events, only consecutive selected
        /// events on each track are paired. Example: A 0–5 s, B 4–10 s, C 12–15 s with B alone
        /// selected gives (A, B), since 5 &gt; 4. It gives no pair with C, since 10 is not above
        /// 12.
        /// </summary>
        private IEnumerable<(ITrackEvent left, ITrackEvent right)> CollectTransitionPairs(IEnumerable<ITrack> tracksWithSelection)
        {
            if (tracksWithSelection.Events().Selected().Take(2).Count() == 1)
            {
                var events = tracksWithSelection.Events().OrderBy(e => e.Start).ToList();
                var selectedEvent = events.Selected().Single();
                var selectedIndex = events.IndexOf(selectedEvent);
                // ElementAtOrDefault gives null past either end of the list, which HasOverlap
                // treats as no overlap.
                var leftEvent = events.ElementAtOrDefault(selectedIndex - 1);
                var rightEvent = events.ElementAtOrDefault(selectedIndex + 1);

                if (HasOverlap(leftEvent, selectedEvent))
                    yield return (leftEvent, selectedEvent);

                if (HasOverlap(selectedEvent, rightEvent))
                    yield return (selectedEvent, rightEvent);
            }
            else
            {
                // Every track here holds a selected event, so First below finds one.
                foreach (var events in tracksWithSelection.EventsPerTrack())
                {
                    var prevEvent = events.Selected().OrderBy(e => e.Start).First();
                    foreach (var currentEvent in events.Selected().OrderBy(e => e.Start).Skip(1))
                    {
                        if (HasOverlap(prevEvent, currentEvent))
                            yield return (prevEvent, currentEvent);

                        prevEvent = currentEvent;
                    }
                }
            }
        }

        private void ApplyTransition(IEnumerable<(ITrackEvent left, ITrackEvent right)> transitionPairs, EffectPresetInfo presetInfo)
        {
            var plugin = presetInfo.PluginInfo.PluginNode;
            var presetName = presetInfo.EffectPreset.Name;

            foreach (var pair in transitionPairs)
            {
                var left = pair.left;
                var right = pair.right;

                // The earlier event gets the fade-out and the later one the fade-in.
                left.SetFadeOutEffect(plugin).Preset = presetName;
                right.SetFadeInEffect(plugin).Preset = presetName;
            }
        }

        private bool HasOverlap(ITrackEvent left, ITrackEvent right)
        {
            // Strict comparison: events that only touch, with end equal to start, do not overlap.
            return left != null
                && right != null
                && left.End > right.Start;
        }

        private void AddGenerator(EffectPresetInfo presetInfo)
        {
            var pluginInfo = presetInfo.PluginInfo;

            using (_timelineHandler.CreateUndoBlock($"Add Generator: {pluginInfo.Name}, {presetInfo.Name}"))
            {
                // Falls back to a new video track when no video track is selected, then marks the
                // chosen track selected.
                var track = _timelineHandler.Tracks.Selected().Video().FirstOrDefault() ?? _timelineHandler.AddVideoTrack();
                track.IsSelected = true;

                // Each generator event is 10 s long and starts at the cursor, which then moves to
                // the event's end. With the cursor at 5 s, the event spans 5–15 s and the cursor
                // ends at 15 s, so repeated calls place events back to back.
                var length = _timelineHandler.TimecodeFactory.FromSeconds(10);
                var generatorEvent = _timelineHandler.CreateVideoEvent(_timelineHandler.CursorPosition, length);
                track.AddEvent(generatorEvent);
                _timelineHandler.CursorPosition += length;

                generatorEvent.SetMediaGenerator(presetInfo.PluginInfo.PluginNode, presetInfo.EffectPreset);
                generatorEvent.OpenMediaGeneratorUI();
            }
        }

        private void AddCompositor(EffectPresetInfo presetInfo)
        {
            var pluginInfo = presetInfo.PluginInfo;
            var track = _timelineHandler.Tracks.Selected().Video().FirstOrDefault();

            // With no selected video track, nothing changes and no undo block is created.
            if (track == null)
                return;

            using (_timelineHandler.CreateUndoBlock($"Set Compositor: {pluginInfo.Name}, {presetInfo.Name}"))
            {
                var effect = track.SetCompositeEffect(pluginInfo.PluginNode);
                effect.Preset = presetInfo.Name;
            }
        }
    }
}
