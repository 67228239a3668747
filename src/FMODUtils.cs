/*
 * Plays FMOD Studio events named by a Sounds value, optionally setting named parameters and a 3D
 * position. Every public overload packs its name/value pairs into a dictionary and calls the
 * private Play. That method looks up the event and applies the parameters. It then either starts a
 * fixed-position one-shot or hands the instance to an emitter component that tracks a transform.
 */
using UnityEngine;
using System.Collections.Generic;
using FMOD.Studio;
using FMOD;

public static class FMODUtils {

	static EventInstance Play(Sounds sound, bool update3DAttributes, Dictionary<string, float> parameters, Transform transform) {
		var path = sound.GetPath();
		var evt = FMOD_StudioSystem.instance.GetEvent(path);
		// A missing event is logged and yields null, so every caller receives null in that case.
		if(evt == null) {
			Debug.LogError("Unknown event " + path);
			return null;
		}

		if(parameters != null) {
			ParameterInstance parameter;
			foreach(var entry in parameters) {
				evt.getParameter(entry.Key, out parameter);
				// Unknown parameter names are logged and skipped; the rest still apply and the
				// event still plays.
				if(parameter == null) {
					Debug.LogWarning("Unknown parameter for " + path + " : [" + entry.Key + ", " + entry.Value + "]");
					continue;
				}
				parameter.setValue(entry.Value);
			}
		}

		// Without a transform, or when tracking is off, the event plays at the transform's
		// position or at the origin and is released at once, which in FMOD frees the instance
		// after it finishes. Otherwise the emitter starts it in its Start and owns stopping and
		// releasing it.
		if(transform == null || !update3DAttributes) {
			evt.set3DAttributes(FMOD.Studio.UnityUtil.to3DAttributes(transform == null ? Vector3.zero : transform.position));
			evt.start();
			evt.release();
			return evt;
		} else {
			var emitter = transform.gameObject.AddComponent<FMODOneShotEventEmitter>();
			emitter.evt = evt;
			return emitter.evt;
		}
	}

	public static EventInstance Play(Sounds sound, bool update3DAttributes = false, Transform transform = null) {
		return Play(sound, update3DAttributes, (Dictionary<string, float>)null, transform);
	}

	public static EventInstance Play(Sounds sound, bool update3DAttributes, string paramName, float paramValue, Transform transform = null) {
		return Play(sound, update3DAttributes, new Dictionary<string, float> {
			{ paramName, paramValue }
		}, transform);
	}

	public static EventInstance Play(Sounds sound, bool update3DAttributes, string param1Name, float param1Value, string param2Name, float param2Value, Transform transform = null) {
		// Duplicate parameter names make the collection initializer's Add throw ArgumentException
		// before anything plays.
		return Play(sound, update3DAttributes, new Dictionary<string, float> {
			{ param1Name, param1Value },
			{ param2Name, param2Value }
		}, transform);
	}

	public static EventInstance Play(Sounds sound, bool update3DAttributes, string param1Name, float param1Value, string param2Name, float param2Value, string param3Name, float param3Value, Transform transform = null) {
		return Play(sound, update3DAttributes, new Dictionary<string, float> {
			{ param1Name, param1Value },
			{ param2Name, param2Value },
			{ param3Name, param3Value }
		}, transform);
	}

	public static EventInstance Play(Sounds sound, bool update3DAttributes, string param1Name, float param1Value, string param2Name, float param2Value, string param3Name, float param3Value, string param4Name, float param4Value, Transform transform = null) {
		return Play(sound, update3DAttributes, new Dictionary<string, float> {
			{ param1Name, param1Value },
			{ param2Name, param2Value },
			{ param3Name, param3Value },
			{ param4Name, param4Value }
		}, transform);
	}

	public static EventInstance Play(Sounds sound, bool update3DAttributes, string param1Name, float param1Value, string param2Name, float param2Value, string param3Name, float param3Value, string param4Name, float param4Value, string param5Name, float param5Value, Transform transform = null) {
		return Play(sound, update3DAttributes, new Dictionary<string, float> {
			{ param1Name, param1Value },
			{ param2Name, param2Value },
			{ param3Name, param3Value },
			{ param4Name, param4Value },
			{ param5Name, param5Value }
		}, transform);
	}
}
