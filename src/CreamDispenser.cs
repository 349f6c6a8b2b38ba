using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;



/// <summary>
/// Drives behaviour for a single cream dispenser.
/// </summary>
public class CreamDispenser : MonoBehaviour {
    // Init values
    [Header("Init")]
    [Tooltip("The Scene gameobject that acts like the visual representation of the tap of this dispenser.")]
    public Transform creamTap;
    public GameObject creamParticlePrefab;
    public GameObject creamStrandPrefab;
    public CreamRenderer creamRenderer;

    // Settings

    [Header("Dispenser Settings")]
    [Tooltip("Allows the tap to rotate around the pivot.")]
    public bool allowRotation;
    [Tooltip("The height of the initial virtual plane. The particles will virtually collide with this plane.")]
    public float height;
    [Tooltip("Thickness of the cream. it represents the diameter of the cross section of a cream strand.")]
    public float thickness;
    [Tooltip("Speed ot rotation of the tap around the pivot. The pivot is aligned with the position of the dispenser.")]
    public float rotationSpeed;
    [Tooltip("Initial speed of a Cream Particle.")]
    public float pourInitialSpeed = 100;
    [Tooltip("Acceleration that is applied to each cream particle as soon as it is spawned.")]
    public float pourGravity;
    [Tooltip("The frequency at which the tap is creating cream particles.")]
    public int emissionFrequency = 1;
    [Tooltip("The distance of the tap from the pivot. the Tap gameObject will automatically be moved to satisfy this.")]
    public float armRadius;
    [Tooltip("The counter of total rotations that the tap has done around the pivot so far.")]
    public int dispenserRotations;
    [Tooltip("The counter of the angle that the tap has covered around the pivot so far.")]
    [HideInInspector]
    public float coveredAngle;
    [Tooltip("Position of the bend.")]
    [Range(0, 1)]
    public float bendPos = 0.5f;
    [Tooltip("The set of cream strands created.")]
    [HideInInspector]
    public List<CreamStrand> strands;

    // This is the list of flavors, with their index.
    public List<int> activeFlavorID=new List<int>();

    [Tooltip("Tells the dispenser to change flavor without breaking the cream strand. e.g. if this is false, whenever the flavor is changed there would be a gap.")]
    public bool attachFlavours = true;

    [Tooltip("The flavors that the dispenser can offer. Specified as Materials.")]
    [Header("Flavors")]
    public Material flavorMat;
    public Color color1, color2;

    /// <summary>
    /// The index of the current Flavor to use.
    /// </summary>
    [Tooltip("The index of the current Flavor to use.")]
    public int currentFlavorIndex;

    private bool _attachStrand;
    private bool _isPouring;
    /// <summary>
    /// Is this dispenser pouring at the moment?
    /// </summary>
    public bool IsPouring { get => _isPouring; }

    public CreamMachine creamMachineScript;

    public Transform[] taps, tapBtns;

    public flavorConfig _flavorConfig;
    [HideInInspector]
    public gameManager gameManagerScript;

    /// <summary>
    /// The strand currently being created.
    /// </summary>
    private CreamStrand _currentStrand;
    // Init
    public void init() {
        // Flavor names below are always taken from the CN field, since this flag is set to true
        // before the tap loop reads it.
        isChinese = true;
        gameManagerScript = GameObject.FindWithTag("manager").GetComponent<gameManager>();
        // Set the tap in position
        creamTap.position = transform.position + Vector3.up * height + Vector3.forward * armRadius;

        // Init Taps & Flavors
        for (int i = 0; i <3; i++)
        {
            // The tap loop assumes at least three taps, three buttons and three flavors for the
            // level, in both the procedural and the configured case.
            if (gameManagerScript.proceduralLvl)
            {
                taps[i].GetChild(0).GetComponent<MeshRenderer>().material.color = _flavorConfig.flavorData[gameManagerScript.proceduralFlavors[i]].tapColor;
                tapBtns[i].GetChild(0).GetComponent<Image>().color = _flavorConfig.flavorData[gameManagerScript.proceduralFlavors[i]].tapBtnColor;
                tapBtns[i].parent.GetChild(1).GetComponent<TextMeshProUGUI>().text = isChinese ? _flavorConfig.flavorData[gameManagerScript.proceduralFlavors[i]].flavorNameCN : _flavorConfig.flavorData[gameManagerScript.proceduralFlavors[i]].flavorName;
            }
            else
            {
                taps[i].GetChild(0).GetComponent<MeshRenderer>().material.color = _flavorConfig.flavorData[gameManagerScript._levelConfig.levelData[gameManagerScript.levelId].flavors[i]].tapColor;
                tapBtns[i].GetChild(0).GetComponent<Image>().color = _flavorConfig.flavorData[gameManagerScript._levelConfig.levelData[gameManagerScript.levelId].flavors[i]].tapBtnColor;
                tapBtns[i].parent.GetChild(1).GetComponent<TextMeshProUGUI>().text = isChinese ? _flavorConfig.flavorData[gameManagerScript._levelConfig.levelData[gameManagerScript.levelId].flavors[i]].flavorNameCN : _flavorConfig.flavorData[gameManagerScript._levelConfig.levelData[gameManagerScript.levelId].flavors[i]].flavorName;
            }
        }

        strands = new List<CreamStrand>();
        // generateCream runs every 0.02 seconds whether or not the tap is pouring. It returns at
        // once unless a pour is active, so the emission rate is set by this interval.
        InvokeRepeating("generateCream", generateInterval, generateInterval);
    }

    // Update is called once per frame
    void Update () {
        // If we're pouring, rotate the cream tap
        if(_isPouring) {
            float deltaAngle = rotationSpeed * Time.deltaTime;
            coveredAngle += deltaAngle;
            // Reaching past 360 counts one layer. The angle resets to 0 rather than 360 being
            // subtracted, so the overshoot is dropped. CreamMachine reads dispenserRotations as
            // the current layer index.
            if(coveredAngle > 360) {
                dispenserRotations++;
                coveredAngle = 0;
            }
            Orbit(creamTap, deltaAngle);
        }
    }

    int doubleXpFlag = 0;
    // Seconds between two generateCream ticks, which the landing plane's drop per tick is scaled by.
    const float generateInterval = 0.02f;

    void generateCream() {
        if(!_isPouring)
            return;

        // activeFlavorID always holds two entries while pouring, and they are equal when a single
        // tap is open.
        if (activeFlavorID[0] != activeFlavorID[1])
        {
            // With two different flavors, XP for both is granted only on every other tick. At 0.02
            // seconds a tick, that is each flavor once per 0.04 seconds, while a single flavor
            // earns once per 0.02 seconds.
            if (doubleXpFlag == 0)
            {
                doubleXpFlag++;
                gameManagerScript.addXp(activeFlavorID[0]);
                gameManagerScript.addXp(activeFlavorID[1]);
            }
            else
                doubleXpFlag = 0;
        }
        else
            gameManagerScript.addXp(activeFlavorID[0]);
        GameObject newParticle = Instantiate(creamParticlePrefab, creamTap.position, Quaternion.identity);
        newParticle.GetComponent<CreamParticle>().fallInitialSpeed = pourInitialSpeed;
        newParticle.GetComponent<CreamParticle>().fallAcceleration = pourGravity;
        newParticle.GetComponent<CreamParticle>().maxDistance = height;
        newParticle.GetComponent<CreamParticle>().dispenser = this;
        // _currentStrand must already exist here; StartPouring builds it through updateCreamStrand
        // before _isPouring becomes true.
        _currentStrand.Particles.Add(newParticle.GetComponent<CreamParticle>());
	    // Each tick lowers the landing plane by one thickness per full turn, scaled by the turn
	    // fraction of one 0.02 s tick. For example, 90 deg/s is 1.8 degrees a tick, so the plane
	    // drops by thickness*1.8/360.
	    height -= thickness * (rotationSpeed * generateInterval / 360);
    }
    /// <summary>
    /// Moves t around the dispenser's vertical axis while keeping t's own height, and snaps its
    /// horizontal distance to armRadius, so radius changes apply even when rotation is off.
    /// </summary>
    public void Orbit(Transform t, float angle) {
        // Find normalized vectors from the pivot to both the dispenser and the tap (projected on the ground)
        Vector3 pivot = transform.position;
        Quaternion deltaRotation = Quaternion.AngleAxis(angle, Vector3.up);
        Vector3 tapPos = t.position;
        // The pivot is raised to the tap's height so the direction stays horizontal. A tap sitting
        // exactly on the axis gives a zero direction, and t then collapses onto the axis.
        Vector3 innerT = new Vector3(pivot.x, tapPos.y, pivot.z);
        Vector3 tapDir = tapPos - innerT;

        // Find the rotated direction, based on the settings for allowing rotation.
        Vector3 rotatedNormalizedTapDir = (allowRotation ? deltaRotation : Quaternion.identity) * tapDir.normalized;

        // Scale the new direction by the arm radius
        Vector3 scaledOrbit = armRadius * rotatedNormalizedTapDir;
        // Calculate the new rotated position of the tap.

        Vector3 rotatedTapPos = innerT + scaledOrbit;

        // Set the tap to the new position
        t.position = rotatedTapPos;

    }


    public void ChangeFlavour() {
    }

    // Instantiate a new CreamStrand at the tap position.
    void updateCreamStrand() {
        // Setup the flavor colors
        if (gameManagerScript.proceduralLvl)
        {
            color1 = _flavorConfig.flavorData[gameManagerScript.proceduralFlavors[activeFlavorID[0]]].creamColor;
            color2 = _flavorConfig.flavorData[gameManagerScript.proceduralFlavors[activeFlavorID[1]]].creamColor;
        }
        else
        {
            color1 = _flavorConfig.flavorData[gameManagerScript._levelConfig.levelData[gameManagerScript.levelId].flavors[activeFlavorID[0]]].creamColor;
            color2 = _flavorConfig.flavorData[gameManagerScript._levelConfig.levelData[gameManagerScript.levelId].flavors[activeFlavorID[1]]].creamColor;
        }
        // A new material is made per strand so that earlier strands keep their own two colors.
        curFlavorMat = new Material(flavorMat);
        curFlavorMat.SetColor("_Color1", color1);
        curFlavorMat.SetColor("_Color2", color2);

        // The strand is rebuilt after every flavor change. The per-strand skin list in
        // CreamRenderer depends on skins and strands being added in the same order. A change
        // while pouring joins the new strand to the previous one.
        _attachStrand = _isPouring;
        CreateCreamStrand();

        // Active taps
        for (int i = 0; i < activeFlavorID.Count; i++)
        {
            taps[activeFlavorID[i]].DORotate(new Vector3(-30, 0, 0), 0.5f);
            tapBtns[activeFlavorID[i]].DOLocalMoveY(0, 0.25f);
        }

        // Inactive taps
        for (int i = 0; i < taps.Length; i++)
            if (!activeFlavorID.Contains(i))
            {
                taps[i].DORotate(Vector3.zero, 0.5f);
                tapBtns[i].DOLocalMoveY(12.5f, 0.25f);
            }


    }

    /// <summary>
    /// i is a tap index from 0 to 2. Pressing while pouring replaces the older of the two active
    /// flavors, which keeps the list at two entries.
    /// </summary>
    public void StartPouring(int i) {
        if (creamMachineScript.iceCreamCompleted)
        {
            return;
        }

        creamMachineScript.Run();
        currentFlavorIndex = i;

        if (activeFlavorID.Count == 0)
        {
            activeFlavorID.Add(currentFlavorIndex);
            activeFlavorID.Add(currentFlavorIndex);
        }
        else
        {
            // Index 0 is the oldest flavor. Removing it and appending i keeps at most two active
            // flavors.
            activeFlavorID.RemoveAt(0);
            activeFlavorID.Add(currentFlavorIndex);
        }
        updateCreamStrand();
        _isPouring = true;
    }


    /// <summary>
    /// Closing one of two different taps duplicates the remaining flavor so the list keeps two
    /// entries. Closing the only open tap, which appears twice, ends the pour. An index that is not
    /// active changes nothing except the idle tap animation.
    /// </summary>
    public void StopPouring(int i) {

        int timesActive = 0;
        foreach (var item in activeFlavorID)
        {
            if (item == i)
                timesActive++;
        }
        if (timesActive>0)
        {
            if (timesActive < 2)
            {
                if (i == activeFlavorID[0])
                    activeFlavorID.RemoveAt(0);
                else
                    activeFlavorID.RemoveAt(1);

                activeFlavorID.Add(activeFlavorID[0]);
                updateCreamStrand();

            }
            else
            {
                activeFlavorID.Clear();
                creamMachineScript.Stop();
                _isPouring = false;
            }
        }

        for (int ii = 0; ii < taps.Length; ii++)
            if (!activeFlavorID.Contains(ii))
            {
                taps[ii].DORotate(Vector3.zero, 0.5f);
                tapBtns[ii].DOLocalMoveY(12.5f, 0.25f);
            }
    }
    /// <summary>
    /// Used on completion. It leaves activeFlavorID as it is, so a later StartPouring would replace
    /// the oldest entry.
    /// </summary>
    public void StopPouring() {
        creamMachineScript.Stop();
        for (int i = 0; i < taps.Length; i++)
        {
            taps[i].DORotate(Vector3.zero, 0.5f);
            tapBtns[i].DOLocalMoveY(12.5f, 0.25f);
        }
        _isPouring = false;

    }

    // Cream Strand creation, placing and attaching
    void CreateCreamStrand() {
        
        Transform comp = this.transform;
        GameObject go = Instantiate(creamStrandPrefab, comp.position, Quaternion.identity, comp);
        // Strands are put on layer 8. Any camera or physics setup that relies on this layer has to
        // match.
        go.layer = 8;
        // Add it to the Renderer
        CreamSkin skin = go.GetComponent<CreamSkin>();
        skin.GetComponent<MeshRenderer>().material = curFlavorMat;
        skin.radius = thickness;
        creamRenderer.creamSkins.Add(skin);
        // Set current strand
           var previousStrand = _currentStrand;
        _currentStrand = new CreamStrand();
        strands.Add(_currentStrand);
        
        // _attachStrand is set by updateCreamStrand when the flavor changes while pouring.
        if (attachFlavours && _attachStrand && previousStrand != null) {
            if (previousStrand.Particles.Count > 0) {
                CreamParticle lastParticle = previousStrand.Particles.Last();
                // The last particle of the previous strand is copied so the new strand starts
                // where the old one ended, leaving no visible gap.
                CreamParticle newComp = Instantiate(lastParticle.gameObject, lastParticle.transform.position, Quaternion.identity).GetComponent<CreamParticle>();
                newComp.dispenser = this;
                _currentStrand.Particles.Add(newComp);
                _attachStrand = false;
            }
        }
    }

    private Material curFlavorMat;

    private bool isChinese;
}
