/*
 * Loads camera presets keyed by course id and yaw from a JSON text asset. It exposes the preset
 * for the current or a given yaw and writes the current camera and view positions back to a JSON
 * file under the application data path. The constructor calls LoadConfig, so the dictionary and
 * the four direction slots are filled before use. GetConfig() reads the camera's current local
 * yaw. SetViewTransform must be called before SaveConfigToFile, since saving reads _viewTransform.
 */
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

public class CameraConfig
{
    private string courseId;
    private RotationBehaviorProperties _defaultProperty;
    private RotationBehaviorProperties _setUpProperty;
    private RotationBehaviorProperties _setUpBackProperty;
    private RotationBehaviorProperties _setUpFrontProperty;
    private RotationBehaviorProperties _setUpLeftProperty;
    private RotationBehaviorProperties _setUpRightProperty;
    private TextAsset _configFile;
    private Transform _cameraTransform;
    private Transform _viewTransform;
    /// <summary>
    /// Key is (course id, camera yaw); Dictionary.Add throws when a key already exists, so a course
    /// must not have two entries with the same yaw.
    /// </summary>
    private Dictionary<KeyValuePair<string, float>, RotationBehaviorProperties> _cameraConfigDictionary;
    private JSONNode _node;
    private const string _configFilePath = "/Resources/CameraConfig.json";
    private string filePath;

    public CameraConfig(string courseId, RotationBehaviorProperties defaultProperty, TextAsset configFile, Transform cameraTransform)
    {
        // The given course id selects the presets and the entries that are saved.
        this.courseId = courseId;
        _defaultProperty = defaultProperty;
        _configFile = configFile;
        _cameraTransform = cameraTransform;
        _cameraConfigDictionary = new Dictionary<KeyValuePair<string, float>, RotationBehaviorProperties>();
        // Saving writes to this path, not back into _configFile, so the loaded TextAsset does not
        // see the saved values.
        filePath = Application.dataPath + _configFilePath;
        LoadConfig();
    }

    public void SetViewTransform(Transform viewTransform)
    {
        _viewTransform = viewTransform;
    }

    public void LoadConfig()
    {
        _node = JSONNode.Parse(_configFile.text);
        // Expects a "data" array whose entries each hold courseID plus three-element
        // cameraPosition, cameraRotation and viewPosition arrays.
        foreach (KeyValuePair<string, JSONNode> data in _node["data"])
        {
            RotationBehaviorProperties properties = new RotationBehaviorProperties();
            JSONNode position = data.Value["cameraPosition"];
            JSONNode rotation = data.Value["cameraRotation"];
            JSONNode viewPosition = data.Value["viewPosition"];
            properties.cameraPosition = new Vector3(position[0], position[1], position[2]);
            properties.cameraRot = new Vector3(rotation[0], rotation[1], rotation[2]);
            properties.viewPosition = new Vector3(viewPosition[0], viewPosition[1], viewPosition[2]);
            // Every entry of every course goes into the dictionary, and a second LoadConfig on the
            // same instance adds the same keys again.
            _cameraConfigDictionary.Add(new KeyValuePair<string, float>(data.Value["courseID"], properties.cameraRot.y), properties);
            // Compares the node's string value with the id string; only entries for the current
            // course fill the per-direction slots.
            if (data.Value["courseID"].Value == courseId)
            {
                // The yaw is compared exactly, so 179.9 stays in the dictionary but fills no slot;
                // a later entry with the same yaw would replace an earlier slot.
                if (properties.cameraRot.y == 180)
                {
                    _setUpProperty = properties;
                    _setUpBackProperty = properties;
                }
                else if (properties.cameraRot.y == 0)
                {
                    _setUpFrontProperty = properties;
                }
                else if (properties.cameraRot.y == 90)
                {
                    _setUpLeftProperty = properties;
                }
                else if (properties.cameraRot.y == 270)
                {
                    _setUpRightProperty = properties;
                }
            }
        }
        Debug.Log("SHOW  : " + (_setUpBackProperty == null) + "/" + (_setUpFrontProperty == null) + "/" + (_setUpLeftProperty == null) + "/" + (_setUpRightProperty == null) + "/");
    }

    /// <summary>
    /// localEulerAngles.y lies in [0, 360) and is compared exactly, e.g. yaw 90.0001 returns null.
    /// </summary>
    public RotationBehaviorProperties GetConfig()
    {
        float angle = _cameraTransform.localEulerAngles.y;
        if (angle == 0)
        {
            if (_setUpFrontProperty != null)
                return _setUpFrontProperty;
            return null;
        }
        if (angle == 90)
        {
            if (_setUpLeftProperty != null)
                return _setUpLeftProperty;
            return null;
        }
        if (angle == 180)
        {
            if (_setUpBackProperty != null)
                return _setUpBackProperty;
            // Only the back direction falls back to the constructor's default property; the other
            // directions return null when no preset exists.
            return _defaultProperty;
        }
        if (angle == 270)
        {
            if (_setUpRightProperty != null)
                return _setUpRightProperty;
            return null;
        }
        return null;
    }

    /// <summary>
    /// Same mapping as GetConfig() but by a given angle and with no default fallback, so 180 also
    /// returns null when no back preset was loaded.
    /// </summary>
    public RotationBehaviorProperties GetConfig(int ver)
    {
        Debug.Log(string.Format("SHOW  {0}: ", ver) + (_setUpBackProperty == null) + "/" + (_setUpFrontProperty == null) + "/" + (_setUpLeftProperty == null) + "/" + (_setUpRightProperty == null) + "/");
        switch (ver)
        {
            case 0:
                if (_setUpFrontProperty != null)
                    return _setUpFrontProperty;
                return null;
            case 90:
                if (_setUpLeftProperty != null)
                    return _setUpLeftProperty;
                return null;
            case 180:
                if (_setUpBackProperty != null)
                    return _setUpBackProperty;
                return null;
            case 270:
                if (_setUpRightProperty != null)
                    return _setUpRightProperty;
                return null;
            default:
                return null;
        }
    }

    /// <summary>
    /// Rebuilds the whole data array from the dictionary and overwrites the file; _node keeps any
    /// other top-level keys from the loaded asset.
    /// </summary>
    public void SaveConfigToFile()
    {
        bool needsNewEntry = false;
        bool courseFound = false;
        bool yawFound = false;
        JSONArray array = new JSONArray();
        foreach (KeyValuePair<KeyValuePair<string, float>, RotationBehaviorProperties> entry in _cameraConfigDictionary)
        {
            JSONNode node = new JSONObject();
            node["courseID"] = entry.Key.Key;
            node["cameraPosition"] = entry.Value.cameraPosition;
            node["cameraRotation"] = entry.Value.cameraRot;
            node["viewPosition"] = entry.Value.viewPosition;
            // The matching entry gets the live camera and view values in the written node only;
            // the dictionary entry and the slot objects keep their loaded values.
            if (entry.Key.Key == courseId && entry.Value.cameraRot.y == _cameraTransform.localEulerAngles.y)
            {
                node["cameraPosition"] = _cameraTransform.localPosition;
                node["cameraRotation"] = _cameraTransform.localEulerAngles;
                node["viewPosition"] = _viewTransform.localPosition;
                needsNewEntry = false;
                courseFound = true;
                yawFound = true;
            }
            else if (entry.Key.Key == courseId)
            {
                // This flag is set again for every later entry of the course; a new entry is
                // still added only when no entry matched the current yaw.
                needsNewEntry = true;
                courseFound = true;
            }
            array.Add(node);
        }
        // If no entry exists for the current yaw, a new one is added.
        if (!yawFound && (needsNewEntry || !courseFound))
        {
            RotationBehaviorProperties properties = new RotationBehaviorProperties();
            properties.cameraPosition = _cameraTransform.localPosition;
            properties.cameraRot = _cameraTransform.localEulerAngles;
            properties.viewPosition = _viewTransform.localPosition;
            _cameraConfigDictionary.Add(new KeyValuePair<string, float>(courseId, properties.cameraRot.y), properties);
            JSONNode node = new JSONObject();
            node["courseID"] = courseId;
            node["cameraPosition"] = _cameraTransform.localPosition;
            node["cameraRotation"] = _cameraTransform.localEulerAngles;
            node["viewPosition"] = _viewTransform.localPosition;
            array.Add(node);
        }
        _node["data"] = array;
        Debug.Log("Writing Files....");
        File.WriteAllText(filePath, _node.ToString());
    }
}
