// Stand-in for the FMOD sound engine and its engine integration (FMOD, FMOD.Studio,
// FMOD_StudioSystem, FMODAsset): event instances keep their playback state and parameters, VCAs
// keep their fader level; nothing sounds.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
	/// <summary>
	/// Every call here returns OK, even on a released instance, where FMOD answers with an error
	/// code such as ERR_INVALID_HANDLE.
	/// </summary>
	public enum RESULT { OK }
	public struct ATTRIBUTES_3D { public Vector3 position; }
}

namespace FMOD.Studio
{
	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
	public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING }

	public static class UnityUtil
	{
		public static ATTRIBUTES_3D to3DAttributes(Vector3 position) => new ATTRIBUTES_3D { position = position };
	}

	public class ParameterInstance
	{
		public float value { get; private set; }
		public RESULT setValue(float v) { value = v; return RESULT.OK; }
	}

	public class EventInstance
	{
		public string path { get; }
		public PLAYBACK_STATE state { get; private set; } = PLAYBACK_STATE.STOPPED;
		public bool released { get; private set; }
		public ATTRIBUTES_3D attributes { get; private set; }
		readonly Dictionary<string, ParameterInstance> parameters = new Dictionary<string, ParameterInstance>();
		internal EventInstance(string path) { this.path = path; }
		public RESULT start() { state = PLAYBACK_STATE.PLAYING; return RESULT.OK; }
		/// <summary>
		/// The mode is ignored and the state turns STOPPED at once, where FMOD with ALLOWFADEOUT
		/// passes through STOPPING while the fade runs.
		/// </summary>
		public RESULT stop(STOP_MODE mode) { state = PLAYBACK_STATE.STOPPED; return RESULT.OK; }
		public RESULT release() { released = true; return RESULT.OK; }
		public bool isValid() => !released || state != PLAYBACK_STATE.STOPPED;
		public RESULT getPlaybackState(out PLAYBACK_STATE s) { s = state; return RESULT.OK; }
		public RESULT set3DAttributes(ATTRIBUTES_3D a) { attributes = a; return RESULT.OK; }
		public RESULT getParameter(string name, out ParameterInstance p)
		{
			if (!parameters.TryGetValue(name, out p)) parameters[name] = p = new ParameterInstance();
			return RESULT.OK;
		}
	}

	public class VCA
	{
		public string path { get; }
		public float faderLevel { get; private set; } = 1f;
		internal VCA(string path) { this.path = path; }
		public RESULT setFaderLevel(float level) { faderLevel = level; return RESULT.OK; }
	}

	public class System
	{
		readonly Dictionary<string, VCA> vcas = new Dictionary<string, VCA>();
		public RESULT getVCA(string path, out VCA vca)
		{
			if (!vcas.TryGetValue(path, out vca)) vcas[path] = vca = new VCA(path);
			return RESULT.OK;
		}
	}
}

/// <summary>An FMOD event or snapshot named in the engine's inspector.</summary>
public class FMODAsset : UnityEngine.Object
{
	public string path;
}

public class FMOD_StudioSystem
{
	static FMOD_StudioSystem shared;
	public static FMOD_StudioSystem instance => shared ?? (shared = new FMOD_StudioSystem());
	public FMOD.Studio.System System { get; } = new FMOD.Studio.System();
	public FMOD.Studio.EventInstance GetEvent(string path)
	{
		if (string.IsNullOrEmpty(path) || !(path.StartsWith("event:/") || path.StartsWith("snapshot:/"))) return null;
		return new FMOD.Studio.EventInstance(path);
	}
	public FMOD.Studio.EventInstance GetEvent(FMODAsset asset) => GetEvent(asset.path);
}
