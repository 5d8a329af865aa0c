/*
 * Poses an equipment object in front of a thumbnail camera. It picks a margin ratio, rotation and
 * extra offset from the item's equipment type, places the object three units forward and recenters
 * it on the average of its renderers' bound centers. It then pushes the object further forward in
 * proportion to its measured height. Helmets may get a mannequin prefab parented under them before
 * measuring, so the mannequin's renderers count toward the fit. The is3D, isPortrait and
 * showMannequin flags adjust margins, the final offset and the mannequin.
 */
using UnityEngine;

[System.Serializable]
public class WeaponThumbnailConfig : ThumbnailConfig
{
    //--------------------------------------------------------------
    // INSPECTOR VARIABLES
    //--------------------------------------------------------------
    #region ExposedVariables

    public bool is3D = false;
    /// <summary>
    /// Scales the margin ratio by 0.8 for every type, and helmets by a further 0.7.
    /// </summary>
    public bool isPortrait = false;
    public bool showMannequin = true;

    #endregion
    //--------------------------------------------------------------
    // FUNCTIONS
    //--------------------------------------------------------------
    #region Functions

    public override void ApplyConfig(GameObject _gameObject, Camera _camera)
    {
        // Requires an EquipableItem on the object; its itemPrefab's equipment info drives the
        // switch below.
        var _weaponItem = _gameObject.GetComponent<EquipableItem>();
        // Only a renderer on the root itself; without one, the fit falls back to the world-space
        // extremes collected from the children.
        var _renderer = _gameObject.GetComponent<Renderer>();

        EquipableType _type = _weaponItem.itemPrefab.equipmentInfo.type;
        EquipableSubType _subType = _weaponItem.itemPrefab.equipmentInfo.subType;

        // These defaults stand for any type without a case below.
        var _marginRatio = 1.2f;
        var _extraPositionOffset = Vector3.zero;

        var _xRotation = 0f;
        var _yRotation = 0f;
        var _zRotation = 0f;

        switch (_type)
        {
            case EquipableType.DUAL:
                _marginRatio = 1.5f;
                _zRotation = 145;
                break;
            case EquipableType.HELMET:
                // For a portrait 2D helmet the ratio ends at 2.4*0.7*0.8=1.344 after the general
                // portrait scaling below.
                _marginRatio = is3D ? 3 : 2.4f;
                _xRotation = 10;
                _yRotation = 200;
                _zRotation = 270;
                // Runs before measuring, so the mannequin's renderers take part in the bounds.
                SpecialConfigForHelmets(_gameObject, _weaponItem.itemPrefab.equipmentInfo);
                if (isPortrait) _marginRatio = _marginRatio * 0.7f;
                break;
            case EquipableType.ONEHAND:
                _marginRatio = 1.5f;
                // Blunt one-handed items get an extra 30 degree turn around y.
                _yRotation =  _subType == EquipableSubType.BLUNT ? 30: 0;
                _zRotation = 145;
                break;
            case EquipableType.SHIELD:
                _marginRatio = 1.2f;
                _yRotation = 150;
                _zRotation = 180;
                break;
            case EquipableType.SPEAR:
                
                _marginRatio = is3D ? 1.5f : 3;
                // Like every extra offset, this is applied only when is3D is false.
                _extraPositionOffset = Vector3.up * 1.2f;
                _zRotation = 145;
                break;
            case EquipableType.TWOHANDS:
                _marginRatio = 2;
                _extraPositionOffset = Vector3.up * 0.5f;
                _zRotation = 145;
                break;
            case EquipableType.UTIL1:
                _marginRatio = 1.2f;
                _xRotation = 30;
                _yRotation = 225;
                var _rot = _gameObject.transform.localRotation;
                Vector3 _vec3 = _rot.eulerAngles;
                break;
            case EquipableType.UTIL2:
                _marginRatio = 1.15f;
                _yRotation = 180;
                _extraPositionOffset = Vector3.down * 0.02f;
                break;
            case EquipableType.SCRAP:
            case EquipableType.FORGEWILDCARD:
                _marginRatio = 1.45f;
                _yRotation = 170;
                _zRotation = 160;
                break;
        }

        if (isPortrait)
        {
            _marginRatio = _marginRatio * (0.8f);
        }

        _gameObject.transform.localPosition = Vector3.zero;
        _gameObject.transform.localPosition += Vector3.forward * 3;  // Fix position
        var _targetRotation = new Vector3(_xRotation, _yRotation, _zRotation);
        // The rotation is set before the bounds are measured, so they reflect the final
        // orientation.
        _gameObject.transform.localRotation = Quaternion.Euler(_targetRotation);

        // Calculate auto fit position
        Vector3 _objectCenter = Vector3.zero;
        int _rendererCount = 0;
        var _renderers = _gameObject.GetComponentsInChildren<Renderer>();
        Vector3 _maxPoint = Vector3.zero;
        // Extremes are chosen by distance from the world origin, not per axis; max starts at the
        // origin and min far away, so the first counted renderer replaces min.
        Vector3 _minPoint = Vector3.one * int.MaxValue;
        foreach (var _r in _renderers)
        {
            // Particle systems are left out of both the center and the extremes.
            if (_r.GetComponent<ParticleSystem>() != null)
            {
                continue;
            }

            _objectCenter += (_r.bounds.center);
            _rendererCount += 1;

            var _testMax = _r.bounds.max + _gameObject.transform.position;
            if (_testMax.sqrMagnitude > _maxPoint.sqrMagnitude)
            {
                _maxPoint = _testMax;
            }

            var _testMin = _r.bounds.min + _gameObject.transform.position;
            if (_testMin.sqrMagnitude < _minPoint.sqrMagnitude)
            {
                _minPoint = _testMin;
            }
        }

        // Averages the counted bound centers; for example, centers (0,1,3) and (0,3,3) give
        // (0,2,3).
        _objectCenter /= (float)_rendererCount;
        Vector3 _firstOffset = _gameObject.transform.position - _objectCenter;
        // Adds the world-space difference between root and center to the local position, which
        // moves the center onto the root's former position when the parent has no rotation or
        // scale.
        _gameObject.transform.localPosition += _firstOffset;

        float objectMax;
        float objectMin;

        if (_renderer != null)
        {
            // With a root renderer the height is in viewport units, a fraction of the screen
            // height; without one it is in world units from the collected extremes.
            objectMax = _camera.WorldToViewportPoint(_renderer.bounds.max).y;
            objectMin = _camera.WorldToViewportPoint(_renderer.bounds.min).y;
        }
        else
        {
            objectMax = _maxPoint.y;
            objectMin = _minPoint.y;
        }
        
        

        var _objectDelta = objectMax - objectMin;

        var _cameraDistance = Vector3.Distance(_gameObject.transform.position, _camera.transform.position);
        var _marginObjectDelta = _objectDelta / (_marginRatio);

        // Taller objects are pushed farther away: at distance 3, a delta of 0.6 with ratio 1.5
        // gives 0.4, so the object moves 1.2 further forward.
        var _marginCameraDistance = _cameraDistance * _marginObjectDelta;

        _gameObject.transform.localPosition += Vector3.forward * _marginCameraDistance;

        // Extra offset
        if (!is3D) { _gameObject.transform.Translate(_extraPositionOffset, Space.Self); }
    }

    private void SpecialConfigForHelmets(GameObject _helmet, EquipableItemDefinition _itemDefinition)
    {
        if(showMannequin)
        {
            // Add mannequin  (temporal code)
            FighterTypes _fightertype = _itemDefinition.canBeUsedBy;
            string _mannequinName = "Helmets/Mannequins/{0}";
            string _mannequinType = string.Empty;
            // Any other fighter type leaves the type empty, so the path ends at the folder name;
            // nothing is added when Resources.Load finds no prefab.
            switch (_fightertype)
            {
                case FighterTypes.DUAL_WEAPON:
                    _mannequinType = "Dual_Weapon_Helmet_Mannequin";
                    break;
                case FighterTypes.SPEAR:
                    _mannequinType = "Spear_Helmet_Mannequin";
                    break;
                case FighterTypes.SWORD_SHIELD:
                    _mannequinType = "Sword_Shield_Helmet_Mannequin";
                    break;
                case FighterTypes.TWO_HANDED:
                    _mannequinType = "Two_Handed_Helmet_Mannequin";
                    break;
            }

            _mannequinName = string.Format(_mannequinName, _mannequinType);
            GameObject _mannequinPrefab = Resources.Load<GameObject>(_mannequinName);
            if (_mannequinPrefab != null)
            {
                GameObject _mannequinInstance = MonoBehaviour.Instantiate(_mannequinPrefab);
                // Parents without keeping the world pose, then zeroes local position and rotation,
                // so the mannequin sits at the helmet's origin and turns with it.
                _mannequinInstance.transform.SetParent(_helmet.transform, false);
                _mannequinInstance.transform.localPosition = Vector3.zero;  
                _mannequinInstance.transform.localRotation = Quaternion.identity;
            }
        }
    }
    #endregion Functions
}
