/*
 * Drives one tappable tile of the path-finding board. SetCellData copies a tile description, shows
 * the matching shape and lock overlay, and orients the body, and each tap on an unlocked tile
 * advances the rotation a quarter turn. Every orientation change goes through RotateBody, which
 * recomputes the four CanGo openings from the stored data and raises CellRotation so listeners can
 * react. Locked tiles answer a tap with a sound and CellBlocks instead. The WasThere flags are
 * written from outside and only cleared here, while SnowCell and SnowCellEnds hide the shapes and
 * play the lose animation, signalling its start and end.
 */
using System;
using DataTools.MiscTools;
using DRARITEC.Animations;
using DRARITEC.Audio;
using DRARITEC.DormeNo.Minigames.FindPath;
using UnityEngine;

public class FindPathCell : CellularGameCell
{
    [SerializeField]
    private GameObject _cellBody;
    [SerializeField]
    private GameObject _typeCorner;
    [SerializeField]
    private GameObject _typeLine;
    [SerializeField]
    private GameObject _entry;
    [SerializeField]
    private GameObject _exit;
    [SerializeField]
    private GameObject _exitOffset;

    [SerializeField]
    private GameObject _blockerCorner;
    [SerializeField]
    private GameObject _blockerLine;
    [SerializeField]
    private GameObject _blockerExit;
    [SerializeField]
    private GameObject _blockerEntry;

    [SerializeField]
    private GameObject _indicator;

    [SerializeField, Header("Звук поворота тайла")]
    private Sound _turnSound = Sound.FindpathTurn;

    [SerializeField, Header("Звук тапа на замороженный тайл")]
    private Sound _blockSound = Sound.FindpathBlock;

    /// <summary>
    /// Animator of the lock overlay for this tile's shape; SetCellData assigns it only when the
    /// tile is static, and ShowBlockIndicator uses it.
    /// </summary>
    private Animator _blockerAnimator;
    
    public FindPathElement CellData { get; private set; }
    
    /// <summary>
    /// Open sides of the tile in its current orientation, recomputed by SetPossibleDirections on
    /// every RotateBody call.
    /// </summary>
    public bool CanGoLeft { get; private set; }
    public bool CanGoTop { get; private set; }
    public bool CanGoRight { get; private set; }
    public bool CanGoBottom { get; private set; }

    /// <summary>
    /// Set by outside code; this class only resets them to false, through SetWasThereFlags.
    /// </summary>
    public bool WasThereLeft { get; set; }
    public bool WasThereTop { get; set; }
    public bool WasThereRight { get; set; }
    public bool WasThereBottom { get; set; }

    /// <summary>
    /// Raised after every RotateBody call, including the one SetCellData makes while the tile is
    /// being set up.
    /// </summary>
    public event Action<FindPathCell> CellRotation;
    /// <summary>
    /// Raised when a static tile is tapped, in place of a rotation.
    /// </summary>
    public event Action<FindPathCell> CellBlocks;
    public event Action CellSnowed;
    public event Action CellSnowedEnds;

    /// <summary>
    /// World position of the exit marker point for exit tiles; every other type yields the zero
    /// vector.
    /// </summary>
    public Vector3 GetOffset()
    {
        if (CellData.ElementType == FindPathElementType.exit)
        {
            return _exitOffset.transform.position;
        }
        
        return new Vector3();
    }
    
    protected override void OnCellTap()
    {
        RotateByTap();
    }

    public override void SetCellData(CellularElement data, int yPos, int xPos)
    {
        // The cast requires a FindPathElement; the clone means tap rotations change only this
        // cell's copy, not the element passed in.
        FindPathElement cellData = (FindPathElement) data;
        CellData = cellData.Clone();
        Xpos = xPos;
        Ypos = yPos;

        // Only the branch matching the element type turns its shape and lock overlay on; an empty
        // tile activates no shape.
        if (CellData.ElementType == FindPathElementType.corner)
        {
            _typeCorner.SetActive(true);
            
            _blockerCorner.SetActive(CellData.IsStatic);

            if (CellData.IsStatic)
            {
                _blockerAnimator = _blockerCorner.GetComponent<Animator>();
            }
        }
        
        if (CellData.ElementType == FindPathElementType.line)
        {
            _typeLine.SetActive(true);
            
            _blockerLine.SetActive(CellData.IsStatic);
            
            if (CellData.IsStatic)
            {
                _blockerAnimator = _blockerLine.GetComponent<Animator>();
            }
        }

        // Runs after CellData is stored, since SetPossibleDirections reads the type and rotation
        // from CellData rather than from the argument; it also raises CellRotation.
        RotateBody(CellData.RotationType);

        SetWasThereFlags();

        if (CellData.ElementType == FindPathElementType.entry)
        {
            _entry.SetActive(true);
            _exit.SetActive(false);
            
            _blockerEntry.SetActive(CellData.IsStatic);
            
            if (CellData.IsStatic)
            {
                _blockerAnimator = _blockerEntry.GetComponent<Animator>();
            }
        }

        if (CellData.ElementType == FindPathElementType.exit)
        {
            _entry.SetActive(false);
            _exit.SetActive(true);
            
            _blockerExit.SetActive(CellData.IsStatic);
            
            if (CellData.IsStatic)
            {
                _blockerAnimator = _blockerExit.GetComponent<Animator>();
            }
        }
    }

    private void RotateByTap()
    {
        // Locked tiles keep their rotation: they play the block sound and raise CellBlocks, then
        // return.
        if (CellData.IsStatic)
        {
            _blockSound.Play();
            
            if (CellBlocks != null)
            {
                CellBlocks(this);
            }

            return;
        }

        _turnSound.Play();
        
        // Cycles rotation_0, rotation_90, rotation_180, rotation_270 and back to rotation_0, so
        // four taps restore the starting orientation. CellData is updated before RotateBody
        // because SetPossibleDirections reads the stored rotation, not the argument.
        switch (CellData.RotationType)
        {
            case FindPathElementRotationType.rotation_0:

                CellData.RotationType = FindPathElementRotationType.rotation_90;
                RotateBody(CellData.RotationType);

                break;
            case FindPathElementRotationType.rotation_90:

                CellData.RotationType = FindPathElementRotationType.rotation_180;
                RotateBody(CellData.RotationType);

                break;
            case FindPathElementRotationType.rotation_180:

                CellData.RotationType = FindPathElementRotationType.rotation_270;
                RotateBody(CellData.RotationType);

                break;
            case FindPathElementRotationType.rotation_270:

                CellData.RotationType = FindPathElementRotationType.rotation_0;
                RotateBody(CellData.RotationType);

                break;
        }
    }

    private void RotateBody(FindPathElementRotationType rotation)
    {
        // Each step turns the body a further quarter turn clockwise on screen (negative z);
        // rotation_270 is written as +90, the same angle as -270.
        switch (rotation)
        {
            case FindPathElementRotationType.rotation_0:

                _cellBody.transform.eulerAngles = Vector3.zero;
                SetPossibleDirections();

                break;
            case FindPathElementRotationType.rotation_90:

                _cellBody.transform.eulerAngles = new Vector3(0, 0, -90);
                SetPossibleDirections();

                break;
            case FindPathElementRotationType.rotation_180:

                _cellBody.transform.eulerAngles = new Vector3(0, 0, -180);
                SetPossibleDirections();

                break;
            case FindPathElementRotationType.rotation_270:

                _cellBody.transform.eulerAngles = new Vector3(0, 0, 90);
                SetPossibleDirections();

                break;
        }

        if (CellRotation != null)
        {
            CellRotation(this);
        }
    }

    /// <summary>
    /// Looks up open sides from the type and stored rotation. Each quarter turn moves every opening
    /// clockwise: a corner open right and bottom at rotation_0 is open left and bottom at
    /// rotation_90, then left and top, then top and right.
    /// </summary>
    private void SetPossibleDirections()
    {
        if (CellData.ElementType == FindPathElementType.corner)
        {
            #region Corner
            
            switch (CellData.RotationType)
            {
                case FindPathElementRotationType.rotation_0:

                    CanGoLeft = false;
                    CanGoTop = false;
                    CanGoRight = true;
                    CanGoBottom = true;

                    break;
                case FindPathElementRotationType.rotation_90:

                    CanGoLeft = true;
                    CanGoTop = false;
                    CanGoRight = false;
                    CanGoBottom = true;

                    break;
                case FindPathElementRotationType.rotation_180:

                    CanGoLeft = true;
                    CanGoTop = true;
                    CanGoRight = false;
                    CanGoBottom = false;

                    break;
                case FindPathElementRotationType.rotation_270:

                    CanGoLeft = false;
                    CanGoTop = true;
                    CanGoRight = true;
                    CanGoBottom = false;

                    break;
            }

            #endregion
        }

        // A straight line is open left and right at 0 and 180 degrees, and top and bottom at 90
        // and 270.
        if (CellData.ElementType == FindPathElementType.line)
        {
            #region Line

            switch (CellData.RotationType)
            {
                case FindPathElementRotationType.rotation_0:

                    CanGoLeft = true;
                    CanGoTop = false;
                    CanGoRight = true;
                    CanGoBottom = false;

                    break;
                case FindPathElementRotationType.rotation_90:

                    CanGoLeft = false;
                    CanGoTop = true;
                    CanGoRight = false;
                    CanGoBottom = true;

                    break;
                case FindPathElementRotationType.rotation_180:

                    CanGoLeft = true;
                    CanGoTop = false;
                    CanGoRight = true;
                    CanGoBottom = false;

                    break;
                case FindPathElementRotationType.rotation_270:

                    CanGoLeft = false;
                    CanGoTop = true;
                    CanGoRight = false;
                    CanGoBottom = true;

                    break;
            }

            #endregion
        }

        // Entry tiles have a single opening: right at rotation_0, then bottom, left and top as the
        // rotation grows.
        if (CellData.ElementType == FindPathElementType.entry)
        {
            #region Entry

            switch (CellData.RotationType)
            {
                case FindPathElementRotationType.rotation_0:

                    CanGoLeft = false;
                    CanGoTop = false;
                    CanGoRight = true;
                    CanGoBottom = false;

                    break;
                case FindPathElementRotationType.rotation_90:

                    CanGoLeft = false;
                    CanGoTop = false;
                    CanGoRight = false;
                    CanGoBottom = true;

                    break;
                case FindPathElementRotationType.rotation_180:

                    CanGoLeft = true;
                    CanGoTop = false;
                    CanGoRight = false;
                    CanGoBottom = false;

                    break;
                case FindPathElementRotationType.rotation_270:
                    CanGoLeft = false;
                    CanGoTop = true;
                    CanGoRight = false;
                    CanGoBottom = false;

                    break;
            }

            #endregion
        }

        // Exit tiles also have one opening, starting on the left at rotation_0 and moving
        // clockwise to top, right and bottom.
        if (CellData.ElementType == FindPathElementType.exit)
        {
            #region Exit
            
            switch (CellData.RotationType)
            {
                case FindPathElementRotationType.rotation_0:

                    CanGoLeft = true;
                    CanGoTop = false;
                    CanGoRight = false;
                    CanGoBottom = false;

                    break;
                case FindPathElementRotationType.rotation_90:

                    CanGoLeft = false;
                    CanGoTop = true;
                    CanGoRight = false;
                    CanGoBottom = false;

                    break;
                case FindPathElementRotationType.rotation_180:

                    CanGoLeft = false;
                    CanGoTop = false;
                    CanGoRight = true;
                    CanGoBottom = false;

                    break;
                case FindPathElementRotationType.rotation_270:

                    CanGoLeft = false;
                    CanGoTop = false;
                    CanGoRight = false;
                    CanGoBottom = true;

                    break;
            }

            #endregion
        }

        // Empty tiles are open on no side.
        if (CellData.ElementType == FindPathElementType.empty)
        {
            #region Empty
            
            CanGoLeft = false;
            CanGoTop = false;
            CanGoRight = false;
            CanGoBottom = false;

            #endregion
        }
    }

    /// <summary>
    /// Clears the visit flags; SetCellData calls it on every load so the cell starts unvisited.
    /// </summary>
    public void SetWasThereFlags()
    {
        WasThereBottom = false;
        WasThereLeft = false;
        WasThereRight = false;
        WasThereTop = false;
    }
    
    /// <summary>
    /// Fires the lock overlay's action trigger; it does nothing for empty tiles or when SetCellData
    /// assigned no overlay animator.
    /// </summary>
    public void ShowBlockIndicator()
    {
        if (CellData.ElementType == FindPathElementType.empty)
        {
            return;
        }

        if (_blockerAnimator != null)
        {
            _blockerAnimator.SetTrigger("action");
        }
    }
    
    /// <summary>
    /// Hides the four shape visuals and raises CellSnowed; lock overlays are not touched here.
    /// </summary>
    public void SnowCell()
    {
        _typeCorner.SetActive(false);
        _typeLine.SetActive(false);
        _entry.SetActive(false);
        _exit.SetActive(false);

        if (CellSnowed != null)
        {
            CellSnowed();
        }
    }
    
    public void SnowCellEnds()
    {
        // Registers the handler before firing the trigger, so CellSnowedEnds is raised when the
        // animator leaves the LoseGame state started below.
        AnimationController.Handler.AddLeaveHandler("Base Layer.LoseGame", () =>
        {
            if (CellSnowedEnds != null)
            {
                CellSnowedEnds();
            }
        });
        
        Animator.SetTrigger("LoseGame");
    }
}
