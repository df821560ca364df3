/*
 * Turns keyboard and mouse state into per-action held, pressed and released flags, and movement,
 * mouse and wheel axes, for whichever input context is current. Key and mouse bindings for each
 * context come from a text schema resource, with user overrides from OptionsManager, and are
 * stored in m_Contexts indexed by context value. Callers push, pop, set or lock contexts on a
 * stack, and every query checks the context it names against the current one. Update runs each
 * frame in a fixed order: pause handling, locked-context promotion, cursor-lock handling, axis
 * sampling, then rebuilding the three bit arrays. Cursor locking is reference-counted through a
 * list of weakly held unlockers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Logging;
using UnityEngine;

/// <summary>
/// The InputManager provides a single interface for querying mouse and keyboard actions.  It manages mapping key presses
/// to actions through a number of different user customizable contexts that get stacked as needed.
/// </summary>
public class InputManager : RegistrySingleton<InputManager>
{

    /// <summary>
    /// Requests passed to _LockCursor. Unlock adds the requester to the unlocker list, Lock removes
    /// it, and Refresh leaves the list alone and only re-applies the lock state derived from the
    /// list.
    /// </summary>
    public enum CursorLockMode
    {
        Lock,
        Unlock,
        Refresh
    }
	
	public delegate void OnCursorLockStatusChanged(bool lockStatus);
	/// <summary>
	/// Raised from the m_CurrentCursorLockedStatus setter on every assignment, even when the value
	/// does not change, so listeners also hear each Refresh.
	/// </summary>
	public event OnCursorLockStatusChanged CursorLockStatusChanged;

    public delegate void OnKeyBindingsReloaded();
    /// <summary>
    /// Raised by LoadSchema each time the schema asset loads, including reloads triggered by user
    /// key changes.
    /// </summary>
    public event OnKeyBindingsReloaded KeyBindingsReloaded;

    /// <summary>
    /// Sets the backing field before raising the event, so handlers that read the status see the
    /// new value.
    /// </summary>
    private bool m_CurrentCursorLockedStatus
	{
		get
		{
			return _m_CurrentCursorLockedStatus;
		}
		set
		{
			_m_CurrentCursorLockedStatus = value;
			if(CursorLockStatusChanged != null)
			{
				CursorLockStatusChanged(value);
			}
		}
	}
	
	private bool _m_CurrentCursorLockedStatus;
	
    /// <summary>
    /// Returns the context slot as stored, which is null for any context the schema did not define.
    /// </summary>
    public InputToAction.Context GetContext( InputToAction.InputContext context )
    {
        return m_Contexts[ (int)context ];
    }


    private const string schemaFileName = "InputSchema";    

    /// <summary>
    /// Builds the frame state before anything else can query this singleton. The schema is loaded
    /// before the mouse delegate table is filled, but parsing only fills bindings and does not call
    /// the delegates, so this order is harmless.
    /// </summary>
    private void Awake()
    {
        ClientApplication.OnClientApplicationStateChanged += OnClientStateChanged;

        // The bit arrays get one bit per ActionIndex name, so each action's integer value is used
        // directly as its bit index.
        int numPossibleActions = Enum.GetNames( typeof( InputToAction.ActionIndex ) ).Length;

        m_Held = new BitArray( numPossibleActions );
        m_Pressed = new BitArray( numPossibleActions );
        m_Released = new BitArray( numPossibleActions );

        // LoadSchema returns None in every path, so the manager starts with no current context
        // until a context is set or pushed.
        m_CurrentContextIndex = LoadSchema( schemaFileName );

        // Each slot is indexed by the MouseAction value, so IsActionSet can call
        // m_SetInputDelegates[(int)mouseAction] directly. A MouseAction with no delegate here
        // would leave a null slot.
        m_SetInputDelegates[ (int)InputToAction.MouseAction.MouseLeft ] = SetMouseLeft;
        m_SetInputDelegates[ (int)InputToAction.MouseAction.MouseRight ] = SetMouseRight;
        m_SetInputDelegates[ (int)InputToAction.MouseAction.MouseUp ] = SetMouseUp;
        m_SetInputDelegates[ (int)InputToAction.MouseAction.MouseDown ] = SetMouseDown;

        m_SetInputDelegates[ (int)InputToAction.MouseAction.LeftMouseButton ] = SetLeftMouseButton;
        m_SetInputDelegates[ (int)InputToAction.MouseAction.RightMouseButton ] = SetRightMouseButton;
        m_SetInputDelegates[ (int)InputToAction.MouseAction.MiddleMouseButton ] = SetMiddleMouseButton;
        m_SetInputDelegates[ (int)InputToAction.MouseAction.MouseWheelUp ] = SetMouseWheelUp;
        m_SetInputDelegates[ (int)InputToAction.MouseAction.MouseWheelDown ] = SetMouseWheelDown;


		// With no unlockers yet, this Refresh locks the cursor and raises
		// CursorLockStatusChanged(true).
		_ClearAllLocks();
		m_IsSinglePlayer = false;

        m_DetectAwayFromKeyboard = new DetectAwayFromKeyboard();
        m_DetectAwayFromKeyboard.Setup();
    }

    /// <summary>
    /// Runs once the network user is ready, after an AUTHENTICATING state registered it. It reloads
    /// bindings so user overrides received later replace the first load, and it resets the stack to
    /// FreeMouseMode.
    /// </summary>
    private void OnUserInstantiated( NetworkUserClient client )
    {
        // There's no need to call this event again.
        NetworkUserSingleton.OnNetworkUserReady -= OnUserInstantiated;

        // The first load happens before the user is ready...
        // It needs to be able to load the keys again after
        // the server has overwritten them.
        LoadSchema( schemaFileName );

        // Start in the free mouse context
        _SetContext( InputToAction.InputContext.FreeMouseMode );
    }

    /// <summary>
    /// Only the AUTHENTICATING state subscribes; OnUserInstantiated removes its own subscription,
    /// so each authentication leads to one reload.
    /// </summary>
    private void OnClientStateChanged( ClientApplication.ClientState newState )
    {
        if( newState == ClientApplication.ClientState.AUTHENTICATING )
        {
            NetworkUserSingleton.OnNetworkUserReady += OnUserInstantiated;
        }
    }

    /// <summary>
    /// Matches the subscription made in Awake. The separate ClientStateChanged handler is managed
    /// by OnEnable and OnDisable instead.
    /// </summary>
    private void OnDestroy()
    {
        ClientApplication.OnClientApplicationStateChanged -= OnClientStateChanged;
    }


    //////////////
    // SETTINGS //

    public bool m_IsSinglePlayer = false;

    //////////////

    public InputToAction.InputContext GetContext()
    {
        return m_CurrentContextIndex;
    }

    public DetectAwayFromKeyboard GetDetectAwayFromKeyboard()
    {
        return m_DetectAwayFromKeyboard;
    }

    /// <summary>
    /// Afterwards the stack holds exactly one entry, which _PopContext never removes because it
    /// needs more than one entry.
    /// </summary>
    public void _SetContext( InputToAction.InputContext context )
    {
        m_ContextStack.Clear();
        _PushContext( context );
    }

    /// <summary>
    /// The same context can be pushed more than once, leaving duplicate stack entries. Axes are
    /// refreshed at once so queries made before the next Update already reflect the new context.
    /// </summary>
    public void _PushContext( InputToAction.InputContext context )
    {
        m_ContextStack.Add( context );
        m_CurrentContextIndex = context;

        UpdateCurrentContextAxes();
        // Only m_Released is cleared; m_Pressed keeps last frame's bits until Update rebuilds all
        // three arrays.
        m_Released.SetAll( false );
    }

    /// <summary>
    /// Example: with stack [InGame, FreeMouseMode, Chat] and current Chat, popping FreeMouseMode
    /// gives [InGame, Chat] and current stays Chat. Popping Chat instead gives [InGame,
    /// FreeMouseMode] and current becomes FreeMouseMode.
    /// </summary>
    public void _PopContext( InputToAction.InputContext context )
    {
        // A stack of one or zero entries is left unchanged, so the base context set by _SetContext
        // cannot be popped.
        if( m_ContextStack.Count > 1 )
        {
            // Popping a context that is not current only removes its first occurrence from the
            // stack. If it is not on the stack at all, nothing changes.
            if( m_CurrentContextIndex != context )
            {
                _RemoveContextFromStack( context );
            }
            else
            {
                // The current context is always the last stack entry, so removing it makes the new
                // last entry current.
                m_ContextStack.RemoveAt( m_ContextStack.Count - 1 );
                m_CurrentContextIndex = m_ContextStack.ElementAt( m_ContextStack.Count - 1 );
                UpdateCurrentContextAxes();
                m_Released.SetAll( false );
            }
        }
    }

    /// <summary>
    /// Passing None clears the lock, because the guard only rejects a non-None context while
    /// another lock is held. A second non-None lock is rejected with a warning until the first is
    /// cleared.
    /// </summary>
    public void _LockContext( InputToAction.InputContext context, UnityEngine.Object obj )
    {
        if( m_LockedContext != InputToAction.InputContext.None && context != InputToAction.InputContext.None )
        {
            Debug.LogWarning( "Trying to lock context " + context.ToString() +
                " from " + (obj == null ? "Null" : obj.ToString()) + " but it's already been locked." );
            return;
        }

        // InGame is never stored as the locked context, so locking InGame changes nothing, not
        // even the locker reference.
        if( context != InputToAction.InputContext.InGame )
        {
            m_LockedContext = context;

            if( obj != null )
            {
                // Held weakly, so a destroyed locker does not stay referenced. HandleLockedContext
                // checks IsAlive and Target before using it.
                m_LockedContextLocker = new WeakReference( obj );
            }
            else
            {
                m_LockedContextLocker = null;
            }
        }
    }

    /// <summary>
    /// These four read the mouse axes sampled by UpdateCurrentContextAxes, so they report true only
    /// while the mouse moved this frame in that direction of the sign tested.
    /// </summary>
    private bool SetMouseLeft() { return m_MouseAxes.x < 0.0f; }
    private bool SetMouseRight() { return m_MouseAxes.x > 0.0f; }
    private bool SetMouseUp() { return m_MouseAxes.y < 0.0f; }
    private bool SetMouseDown() { return m_MouseAxes.y > 0.0f; }

    /// <summary>
    /// m_DisableMouseButtons is set by HandleCursorLock on a click while the cursor is unlocked,
    /// and cleared once all three buttons are up, so that click never reaches bound actions.
    /// </summary>
    private bool SetLeftMouseButton()
    {
        if( m_DisableMouseButtons )
            return false;

        return Input.GetMouseButton( 0 );
    }

    private bool SetRightMouseButton()
    {
        if( m_DisableMouseButtons )
            return false;

        return Input.GetMouseButton( 1 );
    }

    private bool SetMiddleMouseButton()
    {
        if( m_DisableMouseButtons )
        {
            return false;
        }

        return Input.GetMouseButton( 2 );
    }

    /// <summary>
    /// Sign of the scroll-wheel axis sampled this frame; zero means neither wheel action is set.
    /// </summary>
    private bool SetMouseWheelUp() { return m_MouseWheel > 0.0f; }
    private bool SetMouseWheelDown() { return m_MouseWheel < 0.0f; }

    /// <summary>
    /// With no current context, all axes are zeroed, so the mouse delegates and axis queries report
    /// nothing.
    /// </summary>
    private void UpdateCurrentContextAxes()
    {
        if( m_CurrentContextIndex != InputToAction.InputContext.None )
        {
            InputToAction.Context context = m_Contexts[(int)m_CurrentContextIndex];

            m_MovementAxes.x = 0.0f;
            m_MovementAxes.y = 0.0f;
            // When movement axes are disabled, both movement values stay at zero while mouse and
            // wheel axes are still sampled.
            if (context.m_AreMovementAxesEnabled)
            {
                // Left is tested before right and up before down, so opposing keys held together
                // are not cancelled: left and right both held gives x = -1, and up and down both
                // held gives y = +1.
                if( IsActionSet( context.leftKey, 0 ) )
                {
                    m_MovementAxes.x = -1.0f;
                }
                else if( IsActionSet( context.rightKey, 0 ) )
                {
                    m_MovementAxes.x = +1.0f;
                }
                else
                {
                    m_MovementAxes.x = 0.0f;
                }

                if( IsActionSet( context.upKey, 0 ) )
                {
                    m_MovementAxes.y = +1.0f;
                }
                else if( IsActionSet( context.downKey, 0 ) )
                {
                    m_MovementAxes.y = -1.0f;
                }
                else
                {
                    m_MovementAxes.y = 0.0f;
                }
            }

            // These names are Unity input axes and must exist in the project's input settings.
            m_MouseAxes.x = Input.GetAxis( "Mouse X" );
            m_MouseAxes.y = Input.GetAxis( "Mouse Y" );

            m_MouseWheel = Input.GetAxis( "Mouse ScrollWheel" );
        }
        else
        {
            // Clears mouse and wheel as well as movement so stale values cannot leak into the next
            // context.
            m_MovementAxes = Vector3.zero;
            m_MouseAxes = Vector3.zero;
            m_MouseWheel = 0.0f;
        }
    }

	/// <summary>
	/// Handles a click made while the cursor is free. The click is suppressed from actions, and it
	/// may drop FreeMouseMode or Chat so the game grabs the cursor. The method also re-syncs the
	/// lock when something outside changed Screen.lockCursor, and re-enables mouse buttons once all
	/// are released.
	/// </summary>
	private void HandleCursorLock()
	{
		// Only a button going down this frame counts, so holding a button does not repeat this
		// branch.
		if( !Screen.lockCursor &&
            ( Input.GetMouseButtonDown( 0 ) ||
              Input.GetMouseButtonDown( 1 ) ||
              Input.GetMouseButtonDown( 2 ) ) )
        {
            // Suppresses mouse-button actions until every button is up, as tested at the end of
            // this method.
            m_DisableMouseButtons = true;

            if( m_IsSinglePlayer )
            {
                _SetContext( InputToAction.InputContext.InGame );
            }

            // Before popping, UICamera.Raycast tests whether the click landed on a UI element. A
            // click on UI keeps FreeMouseMode or Chat.
            if( m_CurrentContextIndex == InputToAction.InputContext.FreeMouseMode ||
                m_CurrentContextIndex == InputToAction.InputContext.Chat )
            {
                RaycastHit raycastHit = new RaycastHit();

                // Two pops cover a stack such as [InGame, FreeMouseMode, Chat]: the first pop
                // reaches FreeMouseMode and the second reaches InGame. Each pop does nothing if
                // the stack is down to one entry.
                if( !UICamera.Raycast( Input.mousePosition, out raycastHit ) )
                {
                    _PopContext( m_CurrentContextIndex );

                    if( m_CurrentContextIndex == InputToAction.InputContext.FreeMouseMode ||
                        m_CurrentContextIndex == InputToAction.InputContext.Chat )
                    {
                        _PopContext( m_CurrentContextIndex );
                    }

                    if( m_CurrentContextIndex == InputToAction.InputContext.InGame )
                    {
                        // Only the lock from this manager is removed, so the cursor stays unlocked
                        // while any other unlocker is still registered.
                        _LockCursor( this, CursorLockMode.Lock );
                    }
                }
            }

	        // Re-applies the lock state from the unlocker list whatever the branches above did.
	        _LockCursor(null, CursorLockMode.Refresh);
        }
        else if( Screen.lockCursor != m_CurrentCursorLockedStatus )
        {
            // Screen.lockCursor was changed elsewhere; a Refresh restores the state from the
            // unlocker count.
            _LockCursor(null, CursorLockMode.Refresh);
        }

        // Runs every frame, so suppression ends on the first frame with all three buttons up.
        if( m_DisableMouseButtons && !Input.GetMouseButton( 0 ) &&
            !Input.GetMouseButton( 1 ) &&
            !Input.GetMouseButton( 2 ) )
        {
            m_DisableMouseButtons = false;
        }
	}

    /// <summary>
    /// While a context is locked, any return to InGame immediately pushes the locked context over
    /// it. After the push the current context is no longer InGame, so the push does not repeat next
    /// frame. m_LockedContext is not cleared here, so the locked context comes back each time
    /// InGame becomes current until the lock is set to None.
    /// </summary>
    private void HandleLockedContext()
    {
        if( m_LockedContext != InputToAction.InputContext.None && m_CurrentContextIndex == InputToAction.InputContext.InGame )
        {
            _PushContext( m_LockedContext );

            // A locker that has been destroyed gets no unlock; the context is still pushed.
            if( m_LockedContextLocker != null && m_LockedContextLocker.IsAlive && m_LockedContextLocker.Target != null )
            {
                _LockCursor( (UnityEngine.Object)m_LockedContextLocker.Target, CursorLockMode.Unlock );
            }
        }
    }

    /// <summary>
    /// Runs first in Update, so the IsActionPressed checks here read m_Pressed from the previous
    /// frame's Update.
    /// </summary>
    void HandlePause()
    {
        if ( !m_IsSinglePlayer )
        {
            // In multiplayer, Escape opens the pause menu only when the pause, settings and hangar
            // screens are all closed, and closes it only when no settings or confirmation screen
            // sits on top, and never in the web player.
            if( !IGameUI.IsPauseMenuOpen() && !IGameUI.IsSettingsMenuOpen() && !IGameUI.IsHangarOpen()
                    && Input.GetKeyDown( KeyCode.Escape ) )
            {
                OpenPauseMenu();
            }
            else if( !Application.isWebPlayer && IGameUI.IsPauseMenuOpen() &&
                       !IGameUI.IsSettingsMenuOpen() &&
                       !IGameUI.IsPauseMenuConfirmationOpen() &&
                        Input.GetKeyDown( KeyCode.Escape ) )
            {
                IGameUI.ClosePauseMenu();
            }
            // IsActionPressed requires the named context to be current, so at most one of these
            // two branches fires in a frame. That stops a single press from both entering and
            // leaving FreeMouseMode.
            if( IsActionPressed( InputToAction.ActionIndex.ToggleFreeMouseMode, InputToAction.InputContext.InGame ) )
            {
                _LockCursor(this, CursorLockMode.Unlock);
                _PushContext( InputToAction.InputContext.FreeMouseMode );
            }
            else if( IsActionPressed( InputToAction.ActionIndex.ToggleFreeMouseMode, InputToAction.InputContext.FreeMouseMode ) )
            {
                _LockCursor(this, CursorLockMode.Lock);
                _PopContext( InputToAction.InputContext.FreeMouseMode );
            }
        }
        else
        {
            // In single player, the pause toggle sets the context to None, which empties the stack
            // down to None and zeroes all axes.
            if( IsActionPressed( InputToAction.ActionIndex.TogglePauseMenu, InputToAction.InputContext.InGame ) )
            {
                _SetContext ( InputToAction.InputContext.None );
            }
        }
    }

    /// <summary>
    /// Only contexts whose schema binds TogglePauseMenu have m_CanPause set, so Escape does nothing
    /// in the others. All cursor unlockers are cleared before the menu opens, which locks the
    /// cursor again.
    /// </summary>
    void OpenPauseMenu()
    {
		if( m_Contexts[(int)m_CurrentContextIndex].m_CanPause )
		{
	        IGameUI.GetChat().chatUIData.ignoreNextCursorLock = true;
	        ClearAllLocks();
	        // Handle open pause menu if we're closing a selector
			IGameUI.CloseSelectorHUD();
	        IGameUI.OpenPauseMenu();
		}
    }

    /// <summary>
    /// The order matters: pause and context changes run before axes are sampled, so the axes and
    /// bit arrays built below belong to the context chosen this frame.
    /// </summary>
    private void Update()
    {
        HandlePause();
        HandleLockedContext();
        HandleCursorLock();

		UpdateCurrentContextAxes();

        InputToAction.KeyModifiers modifiers = InputToAction.KeyModifiers.None;
        // Starts empty each frame. A bit is set if any enabled action in any loaded context, not
        // only the current one, is active. Queries later filter by current context.
        BitArray currentHeld = new BitArray(m_Held.Length);

        for ( int i = 0; i < m_Contexts.Length; i++ )
        {
            if( m_Contexts[ i ] != null && m_Contexts[ i ].actions != null )
            {
                for ( int j = 0; j < m_Contexts[ i ].actions.Length; j++ )
                {
                    if( m_Contexts[ i ].actions[ j ].m_IsEnabled && IsActionSet(m_Contexts[ i ].actions[ j ], modifiers) )
                    {
                        currentHeld.Set( (int) m_Contexts[ i ].actions[ j ].action, true );
                    }
                }
            }
        }

        // The copy keeps m_Held intact, because BitArray.Xor and And change the array they are
        // called on. Example with bits for actions 0..3: held 0110 and current 0011 give xor 0101,
        // pressed 0001 (newly active) and released 0100 (just let go).
        m_Pressed = new BitArray(m_Held).Xor(currentHeld).And(currentHeld);
        m_Released = new BitArray(m_Held).Xor(currentHeld).And(m_Held);
        // Replacing m_Held last is required, since both lines above compare against last frame's
        // held bits.
        m_Held = currentHeld;

        // Runs after the bits are rebuilt, at the end of every Update.
        m_DetectAwayFromKeyboard.Update();
    }
    
    /// <summary>
    /// A mouse-bound definition ignores the key and modifier fields and uses only the delegate for
    /// its MouseAction. A key-bound definition must be held and must match the modifier rule below.
    /// </summary>
    private bool IsActionSet(InputToAction.ActionDef action, InputToAction.KeyModifiers modifiers)
	{
		if(action.m_MouseAction != InputToAction.MouseAction.None)
		{
			return m_SetInputDelegates[(int)action.m_MouseAction]();
		}
		else if( Input.GetKey( action.key ) )
        {
            // A definition with a modifier matches if any of its modifier flags is present in the
            // given modifiers.
            if( action.modifier != InputToAction.KeyModifiers.None )
            {
                return (modifiers & action.modifier) != 0;
            }

            // A definition without a modifier matches only when no modifiers are given.
            return modifiers == InputToAction.KeyModifiers.None;
        }

        return false;
	}

    /// <summary>
    /// Builds a flag set from the four shift and alt keys held this frame; several can be combined.
    /// </summary>
    private InputToAction.KeyModifiers GetModifiers()
    {
        InputToAction.KeyModifiers modifiers = InputToAction.KeyModifiers.None;

        if( Input.GetKey( KeyCode.RightShift ) )
        {
            modifiers |= InputToAction.KeyModifiers.RightShift;
        }

        if( Input.GetKey( KeyCode.LeftShift ) )
        {
            modifiers |= InputToAction.KeyModifiers.LeftShift;
        }

        if( Input.GetKey( KeyCode.RightAlt ) )
        {
            modifiers |= InputToAction.KeyModifiers.RightAlt;
        }

        if( Input.GetKey( KeyCode.LeftAlt ) )
        {
            modifiers |= InputToAction.KeyModifiers.LeftAlt;
        }

        return modifiers;
    }

    /// <summary>
    /// Returns the binding of the first definition for the action in the current context, or None
    /// if the context has no such action. A mouse-bound action is translated through mouseToKey, so
    /// a mouse button gives its KeyCode.Mouse value and other mouse actions give None.
    /// </summary>
    private KeyCode Key(InputToAction.ActionIndex action)
    {
        InputToAction.Context context = m_Contexts[ (int)m_CurrentContextIndex ];
        
        for( int i = 0; i < context.actions.Length; i++ )
        {
            if( context.actions[ i ].action == action )
            {
				if(context.actions[ i ].m_MouseAction != InputToAction.MouseAction.None)
				{
					return mouseToKey[(int)context.actions[ i ].m_MouseAction];
				}
				else
				{
	                return context.actions[ i ].key;
				}
            }
        }

        return KeyCode.None;
    }

    /// <summary>
    /// Like Key, the first matching definition in the current context wins. Unlike Key, the raw
    /// MouseAction is returned, and None means either no definition or a keyboard binding.
    /// </summary>
    private InputToAction.MouseAction MouseAction(InputToAction.ActionIndex action)
    {
        InputToAction.Context context = m_Contexts[ (int)m_CurrentContextIndex ];
        
        for( int i = 0; i < context.actions.Length; i++ )
        {
            if( context.actions[ i ].action == action )
            {
                return context.actions[ i ].m_MouseAction;
            }
        }

        return InputToAction.MouseAction.None;
    }

    /// <summary>
    /// Loads the schema resource line by line into new Context objects and replaces the matching
    /// m_Contexts slots. Contexts not named in the schema keep their old object. Every replaced
    /// context loses any enable or disable state set earlier through the Set… methods, since its
    /// actions are rebuilt with m_IsEnabled true.
    /// </summary>
    private InputToAction.InputContext LoadSchema( string schemattext )
    {
        // Split treats each character as a separate delimiter, so two delimiters in a row yield an
        // empty token. That changes the token counts tested below, so lines must use single
        // separators.
        const string delimiterSet = ", = ";

        // A missing resource skips all parsing, keeps the existing contexts and raises no
        // KeyBindingsReloaded.
        TextAsset schemaAsset = (TextAsset) Resources.Load( schemattext, typeof( TextAsset ) );
        if( schemaAsset )
        {
            StringReader xReader = new StringReader( schemaAsset.text );

            if( xReader != null )
            {
                int numContextsLoaded = 0;

                // For each line
                bool eof = false;
                // The outer loop builds one context per pass. The inner loop reads lines until
                // contextEnd or the end of the text.
                while( !eof )
                {
                    InputToAction.Context context = null;

                    string line;

                    bool contextEnd = false;

                    while( !contextEnd )
                    {
                        line = xReader.ReadLine();

                        // At the end of the text the context being built is still stored below, so
                        // a final context without contextEnd is kept.
                        if( line == null )
                        {
                            eof = true;
                            break;
                        }

                        // Split never returns an empty array, so tokens[0] always exists,
                        // including for a blank line.
                        string[] tokens = line.Split( delimiterSet.ToCharArray() );

                        // If context is null it should be set as the first token so ignore everything until then
                        if( context != null || tokens[ 0 ] == "context" )
                        {
                            switch( tokens[ 0 ] )
                            {
                                case "//":      // Comments~
                                    break;

                                case "context":
                                    // A second "context" line before contextEnd discards the open
                                    // context. The line that triggered the error does not start a
                                    // new one, so lines up to the next "context" line are ignored.
                                    if( context != null )
                                    {
                                        Logger.Error( GameLog.CONFIGURATION, "Context not completed: " + context.m_ContextIndex.ToString() );
                                        context = null;
                                    }
                                    else
                                    {
                                        InputToAction.InputContext contextIndex;

                                        // An unknown context name leaves context null, so the
                                        // whole block is skipped. Its contextEnd line is ignored
                                        // too, and reading carries on into the next block.
                                        if( !EnumUtil.TryParse( tokens[ 1 ], out contextIndex ) )
                                        {
                                            Logger.Error( GameLog.CONFIGURATION, "Invalid context: " + tokens[ 1 ] );
                                        }
                                        else
                                        {
                                            context = new InputToAction.Context();
                                            context.m_ContextIndex = contextIndex;
                                        }
                                    }
                                    break;

                                case "contextEnd":
                                    {
                                        contextEnd = true;
                                        break;
                                    }
                                case "leftKey":
                                    // Directional lines need exactly two tokens: the slot name and
                                    // a key. Other counts are ignored silently.
                                    if( tokens.Length == 2 )
                                    {
                                        LoadDirectionalKey( tokens[ 1 ], context.m_ContextIndex, InputToAction.BindingKeySlot.leftKey, ref context.leftKey );
                                    }
                                    break;

                                case "rightKey":
                                    if( tokens.Length == 2 )
                                    {
                                        LoadDirectionalKey( tokens[ 1 ], context.m_ContextIndex, InputToAction.BindingKeySlot.rightKey, ref context.rightKey );
                                    }
                                    break;

                                case "upKey":
                                    if( tokens.Length == 2 )
                                    {
                                        LoadDirectionalKey( tokens[ 1 ], context.m_ContextIndex, InputToAction.BindingKeySlot.upKey, ref context.upKey );
                                    }
                                    break;

                                case "downKey":
                                    if( tokens.Length == 2 )
                                    {
                                        LoadDirectionalKey( tokens[ 1 ], context.m_ContextIndex, InputToAction.BindingKeySlot.downKey, ref context.downKey );
                                    }
                                    break;

                                case "action":
                                    // Six-token lines carry a second key and modifier pair; the
                                    // check below uses it only on the macOS platforms it lists.
                                    // Any other token count drops the line without an error.
                                    if ( tokens.Length == 4 || tokens.Length == 6 ) // (action, index, normal key code, normal modifiers, [alternate key code], [alternate modifiers])
                                    {
                                        InputToAction.ActionDef action = new InputToAction.ActionDef();

                                        if( !EnumUtil.TryParse( tokens[ 1 ], out action.action ) )
                                        {
                                            Logger.Error( GameLog.CONFIGURATION, "Invalid action: " +  tokens[ 1 ] );
                                            break;
                                        }

                                        InputToAction.DefinitionReference stashedKey = new InputToAction.DefinitionReference( context.m_ContextIndex, InputToAction.BindingKeySlot.action, action.action, KeyCode.None, InputToAction.MouseAction.None );
                                        // A user binding stored in OptionsManager replaces the
                                        // schema's key and mouse action, and the schema tokens are
                                        // not parsed. The schema modifier is not applied, so the
                                        // action keeps the default modifier of a new ActionDef.
                                        if( OptionsManager.GetKeyBinding( ref stashedKey ) )
                                        {
                                            Logger.InfoFormat( GameLog.CONFIGURATION, "Action {0}.{1} assigned by user to {2}", context.m_ContextIndex, action.action, stashedKey.mouseKey == InputToAction.MouseAction.None ? stashedKey.keyboardKey.ToString() : stashedKey.mouseKey.ToString() );

                                            action.m_MouseAction = stashedKey.mouseKey;
                                            action.key = stashedKey.keyboardKey;
                                        }
                                        else
                                        {
                                            string keyCodeString = tokens[ 2 ];
                                            string modifierString = tokens[ 3 ];

                                            if( tokens.Length == 6 )
                                            {
                                                if( Application.platform == RuntimePlatform.OSXEditor ||
                                                    Application.platform == RuntimePlatform.OSXPlayer ||
                                                    Application.platform == RuntimePlatform.OSXWebPlayer )
                                                {
                                                    keyCodeString = tokens[ 4 ];
                                                    modifierString = tokens[ 5 ];
                                                }
                                            }

                                            // An unparsable key drops this action from the context
                                            // entirely, after logging an error.
                                            if(!GetActionDefFromString( keyCodeString, modifierString, ref action ))
                                            {
                                                break;
                                            }
                                        }

                                        // Grows the array by one per action, in schema order. The
                                        // lookups in Key, MouseAction and ActionArrayIndex
                                        // therefore find the first line for a duplicated action.
                                        int totalActions = context.actions != null ? context.actions.Length : 0;
                                        Array.Resize( ref context.actions, totalActions + 1 );
                                        action.m_IsEnabled = true;
                                        context.actions[ totalActions ] = action;
                                    }
                                    break;
                            }
                        }                        
                    }

                    // Also reached at the end of the text, so a context still open there is stored
                    // as well.
                    if (context != null)
                    {
						// Only contexts that bind the pause menu toggle can open the pause menu
						context.m_CanPause = (context.ActionArrayIndex(InputToAction.ActionIndex.TogglePauseMenu) != -1);
						// Movement axes are always re-enabled on load, undoing any earlier
						// SetMovementAxesEnabledState(false) for this context.
						context.m_AreMovementAxesEnabled = true;
                        // A context named twice in the schema ends with the later block in its
                        // slot.
                        m_Contexts[ (int) context.m_ContextIndex ] = context;
                        numContextsLoaded++;
                    }
                }

                Resources.UnloadAsset( schemaAsset );

                // Let the outside world know that we have reloaded the keys.
                if( KeyBindingsReloaded != null )
                {
                    // Fired after all contexts are stored, so handlers can read the new bindings
                    // through GetKeyCode and GetMouseAction.
                    KeyBindingsReloaded();
                }

                // Both paths return None, so the load count only decides which return statement is
                // reached.
                if( numContextsLoaded > 0 )
                {
                    return InputToAction.InputContext.None;
                }
            }
        }

        return InputToAction.InputContext.None;
    }

    /// <summary>
    /// A user binding takes priority over the schema token, and a keyboard or mouse user binding
    /// replaces both fields of the slot. Otherwise the token is parsed with the modifier string
    /// "0".
    /// </summary>
    private void LoadDirectionalKey( string keyCodeString, InputToAction.InputContext context, InputToAction.BindingKeySlot directionalKey, ref InputToAction.ActionDef direction )
    {
        InputToAction.DefinitionReference keyBinding = new InputToAction.DefinitionReference( context, directionalKey, InputToAction.ActionIndex.None, KeyCode.None, InputToAction.MouseAction.None );
        if( OptionsManager.GetKeyBinding( ref keyBinding ) )
        {
            Logger.InfoFormat( GameLog.CONFIGURATION, "Key {0}.{1} assigned by user to {2}"
                    , context, directionalKey, keyBinding.keyboardKey );

            direction.key = keyBinding.keyboardKey;
            direction.m_MouseAction = keyBinding.mouseKey;
        }
        else
        {
            // The parse result is not checked; on an unknown key the error is logged and the slot
            // keeps whatever the parse left in it.
            GetActionDefFromString( keyCodeString, "0", ref direction );
        }
    }

    /// <summary>
    /// Returns false only for an unknown keyboard key. An unparsable modifier falls back to None,
    /// and the method still returns true.
    /// </summary>
    private bool GetActionDefFromString( string keyCodeString, string modifierString, ref InputToAction.ActionDef actionDef )
    {
        // A mouse action name is tried before a key name. When it matches, the key field is not
        // touched and keeps its earlier value.
        if (!EnumUtil.TryParse(keyCodeString, out actionDef.m_MouseAction))
        {
            actionDef.m_MouseAction = InputToAction.MouseAction.None;

            // NOBINDING is accepted as an explicit empty binding instead of being logged as
            // invalid.
            if( keyCodeString == "NOBINDING" )
            {
                actionDef.key = KeyCode.None;
            }
            else if( !EnumUtil.TryParse( keyCodeString, out actionDef.key ) )
            {
                Logger.Error( GameLog.CONFIGURATION, "Invalid keycode: " + keyCodeString );
                return false;
            }
        }

        // The modifier is parsed even for mouse bindings, though IsActionSet ignores it for them.
        if( !EnumUtil.TryParse( modifierString, out actionDef.modifier ) )
        {
            actionDef.modifier = InputToAction.KeyModifiers.None;
        }

        return true;
    }

    /// <summary>
    /// Only stores the binding; it takes effect after UpdateUserDefinedKeys or ReloadKeys re-reads
    /// the schema.
    /// </summary>
    public static void SaveUserDefinedKey( InputToAction.DefinitionReference keyBinding )
    {
        OptionsManager.SetKeyBinding( keyBinding );
    }

    /// <summary>
    /// Both this and ResetAllUserDefinedKeys rebuild every context, so any action enable or disable
    /// state set at runtime is lost.
    /// </summary>
    public static void UpdateUserDefinedKeys()
    {
        OptionsManager.UpdateKeyBindings();
        ReloadKeys();
    }

    public static void ResetAllUserDefinedKeys()
    {
        OptionsManager.ResetKeyBindings();
        ReloadKeys();
    }

    /// <summary>
    /// Goes through the singleton instance, so it needs an existing InputManager.
    /// </summary>
    public static void ReloadKeys()
    {
        instance.LoadSchema( schemaFileName );
    }

    public KeyNamesTable keyNamesTable;
    
    /// <summary>
    /// With hasActionIndex set, the name comes from the binding currently loaded for the
    /// reference's context, slot and action. Without it, the name comes from the mouse and keyboard
    /// keys stored in the reference itself.
    /// </summary>
    public static string GetKeyName(InputToAction.DefinitionReference keyBinding, bool hasActionIndex, InputToAction.ActionNameFormat nameType)
	{
		if(hasActionIndex)
		{
        	return GetKeyName(keyBinding.contextIndex, keyBinding.keyIndex, keyBinding.actionIndex, nameType);
        }
        else
        {
        	return GetKeyName(keyBinding.mouseKey, keyBinding.keyboardKey, nameType);
        }
	}
    public static string GetKeyName(InputToAction.InputContext context, InputToAction.BindingKeySlot directionalKey, InputToAction.ActionIndex actionIndex, InputToAction.ActionNameFormat nameType)
    {
		InputToAction.MouseAction mouseKey = GetMouseAction(context, directionalKey, actionIndex);
        KeyCode key = GetKeyCode(context, directionalKey, actionIndex);
		
        return GetKeyName(mouseKey, key, nameType);
    }
	public static string GetKeyName(InputToAction.MouseAction mouseKey, KeyCode key, InputToAction.ActionNameFormat nameType)
    {
		// A mouse binding wins over a keyboard one. With neither, the localized unassigned text is
		// returned.
		if(mouseKey != InputToAction.MouseAction.None)
		{            
            return instance.keyNamesTable.GetMouseActionName(mouseKey, nameType);
        }
        else if( key != KeyCode.None )
        {
            return instance.keyNamesTable.GetKeyName(key, nameType);
        }
        else
        {
			return TextManager.Text(TextID.OptionsKeyUnassigned);
        }
    }

    // Returns the sprite name; spriteBackground holds the background to use if the key name doesn't fit on the key sprite
    public static string GetKeySpriteName(InputToAction.InputContext context, InputToAction.BindingKeySlot directionalKey, InputToAction.ActionIndex actionIndex, out string spriteBackground, InputToAction.ActionNameFormat nameType = InputToAction.ActionNameFormat.FullName)
    {
        InputToAction.MouseAction mouseKey = GetMouseAction(context, directionalKey, actionIndex);

        // A mouse binding uses the sprite name from the table entry for that mouse action, and
        // returns no background text.
        if( mouseKey != InputToAction.MouseAction.None )
        {
            spriteBackground = string.Empty;
            return instance.keyNamesTable.mouseActions.Where(i => i.mouseActionCode == mouseKey).FirstOrDefault().name;
        }
        else
        {
            KeyCode key = GetKeyCode(context, directionalKey, actionIndex);

            if( key != KeyCode.None )
            {
				// The ranges below compare KeyCode numeric values, so they depend on the order of
				// Unity's KeyCode enum.
				int keyValue = (int)key;

				// These keys get no image and get some text added
				if( key == KeyCode.CapsLock ||
					( keyValue >= (int)KeyCode.RightControl && keyValue <= (int)KeyCode.LeftAlt ) )
				{
					// For these keys the out value holds the key's display name to print over the
					// wide sprite, not a sprite name.
					spriteBackground = GetKeyName(context, directionalKey, actionIndex, nameType);
               		return "Keyboard_Wide";
				}

				// These keys get a common image
				if( ( keyValue >= (int)KeyCode.Pause && keyValue <= (int)KeyCode.Escape ) ||
					( keyValue >= (int)KeyCode.Exclaim && keyValue <= (int)KeyCode.KeypadMinus ) ||
					( keyValue >= (int)KeyCode.Insert && keyValue <= (int)KeyCode.Menu ) )
				{
					spriteBackground = GetKeyName(context, directionalKey, actionIndex, nameType);
               		return "Keyboard_Common";
				}

				spriteBackground = string.Empty;
                // The remaining keys each have their own sprite, looked up by KeyCode in
                // keyNamesTable.
                return instance.keyNamesTable.keys.Where(j => j.key == key).FirstOrDefault().name;
            }
            else
            {
                // An unbound slot yields the fixed "Unassigned" sprite and no text.
                spriteBackground = string.Empty;
                return "Unassigned";
            }
        }
    }

    public static InputToAction.InputContext CurrentContext()
    {
        return instance.GetContext();
    }

    /// <summary>
    /// When the context is already current the call does nothing, so the stack is not collapsed to
    /// one entry.
    /// </summary>
    public static void SetContext(InputToAction.InputContext context)
    {
        // Comparing against the current context alone means a context lower on the stack still
        // triggers a full reset.
        if( instance.m_CurrentContextIndex != context )
        {
            instance._SetContext( context );
        }
    }

    public static void PushContext(InputToAction.InputContext context)
    {
        instance._PushContext( context );
    }

    public static void PopContext(InputToAction.InputContext context)
    {
        instance._PopContext( context );
    }

    public static void LockContext(InputToAction.InputContext context, UnityEngine.Object obj)
    {
        instance._LockContext( context, obj );
    }

    public static InputToAction.MouseAction GetMouseAction(InputToAction.InputContext context, InputToAction.BindingKeySlot directionalKey, InputToAction.ActionIndex actionIndex )
	{
        InputToAction.Context inputToActionContext = instance.GetContext( context );
        if( inputToActionContext == null )
        {
            return InputToAction.MouseAction.None;
        }

        switch(directionalKey)
		{
			case InputToAction.BindingKeySlot.action:
			{
				int actionIndexValue = inputToActionContext.ActionArrayIndex(actionIndex);
				if(actionIndexValue != -1)
				{
					return inputToActionContext.actions[actionIndexValue].m_MouseAction;
				}
				break;
			}
			case InputToAction.BindingKeySlot.leftKey:
			{
				return inputToActionContext.leftKey.m_MouseAction;
			}
			case InputToAction.BindingKeySlot.rightKey:
			{
				return inputToActionContext.rightKey.m_MouseAction;
			}
			case InputToAction.BindingKeySlot.upKey:
			{
				return inputToActionContext.upKey.m_MouseAction;
			}
			case InputToAction.BindingKeySlot.downKey:
			{
				return inputToActionContext.downKey.m_MouseAction;
			}	
		}
		
		return InputToAction.MouseAction.None;
	}	

    public static KeyCode GetKeyCode(InputToAction.InputContext context, InputToAction.BindingKeySlot directionalKey, InputToAction.ActionIndex actionIndex )
	{
        InputToAction.Context inputToActionContext = instance.GetContext( context );
        if( inputToActionContext == null )
        {
            return KeyCode.None;
        }

        switch(directionalKey)
		{
			case InputToAction.BindingKeySlot.action:
			{
				int actionIndexValue = inputToActionContext.ActionArrayIndex(actionIndex);
				if(actionIndexValue != -1)
				{
					return inputToActionContext.actions[actionIndexValue].key;
				}
				break;
			}
			case InputToAction.BindingKeySlot.leftKey:
			{
				return inputToActionContext.leftKey.key;
			}
			case InputToAction.BindingKeySlot.rightKey:
			{
				return inputToActionContext.rightKey.key;
			}
			case InputToAction.BindingKeySlot.upKey:
			{
				return inputToActionContext.upKey.key;
			}
			case InputToAction.BindingKeySlot.downKey:
			{
				return inputToActionContext.downKey.key;
			}	
		}
		
		return KeyCode.None;
	}
	
	public static InputToAction.DefinitionReference[] GetActionsFromMouseAction(InputToAction.InputContext context, InputToAction.MouseAction key)
	{
		if(key == InputToAction.MouseAction.None)
		{
			Logger.ErrorFormat( UILog.OPTIONS, "GetActionsFromMouseAction - a mouse key of None was supplied" );
			return null;
		}
		
		// Get the appropriate context
		InputToAction.Context inputToActionContext = instance.GetContext( context );
        if( inputToActionContext == null || inputToActionContext.actions == null )
		{
			Logger.ErrorFormat( UILog.OPTIONS, "GetActionsFromMouseAction - Context {0} doesn't exist or its actions array is null", context );
			return null;
		}
		
		// Search the context for the key
		List<InputToAction.DefinitionReference> outList = new List<InputToAction.DefinitionReference>();
		if(inputToActionContext.leftKey.m_MouseAction == key)
		{
			outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.leftKey, InputToAction.ActionIndex.None, KeyCode.None, key) );
		}
		else if(inputToActionContext.rightKey.m_MouseAction == key)
		{
			outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.rightKey, InputToAction.ActionIndex.None, KeyCode.None, key) );
		}
		else if(inputToActionContext.upKey.m_MouseAction == key)
		{
			outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.upKey, InputToAction.ActionIndex.None, KeyCode.None, key) );
		}
		else if(inputToActionContext.downKey.m_MouseAction == key)
		{
			outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.downKey, InputToAction.ActionIndex.None, KeyCode.None, key) );
		}
		else
		{
			for( int i = 0; i < inputToActionContext.actions.Length; i++ )
			{
				if(inputToActionContext.actions[ i ].m_MouseAction == key)
				{
					outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.action, inputToActionContext.actions[ i ].action, KeyCode.None, key) );
				}
			}
		}
		
		return outList.ToArray();
	}
	
    public static InputToAction.DefinitionReference[] GetActionsFromKey(InputToAction.InputContext context, KeyCode key)
	{
		if(key == KeyCode.None)
		{
			Logger.ErrorFormat( UILog.OPTIONS, "GetActionsFromKey - a key of None was supplied" );
			return null;
		}
		
		// Get the appropriate context
		InputToAction.Context inputToActionContext = instance.GetContext( context );
        if( inputToActionContext == null || inputToActionContext.actions == null )
		{
			Logger.ErrorFormat( UILog.OPTIONS, "GetActionsFromKey - Context {0} doesn't exist or its actions array is null", context );
			return null;
		}
		
		// Search the context for the key
		List<InputToAction.DefinitionReference> outList = new List<InputToAction.DefinitionReference>();
		if(inputToActionContext.leftKey.key == key)
		{
			outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.leftKey, InputToAction.ActionIndex.None, key, InputToAction.MouseAction.None) );
		}
		else if(inputToActionContext.rightKey.key == key)
		{
			outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.rightKey, InputToAction.ActionIndex.None, key, InputToAction.MouseAction.None) );
		}
		else if(inputToActionContext.upKey.key == key)
		{
			outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.upKey, InputToAction.ActionIndex.None, key, InputToAction.MouseAction.None) );
		}
		else if(inputToActionContext.downKey.key == key)
		{
			outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.downKey, InputToAction.ActionIndex.None, key, InputToAction.MouseAction.None) );
		}
		else
		{
			for( int i = 0; i < inputToActionContext.actions.Length; i++ )
			{
				if(inputToActionContext.actions[ i ].key == key)
				{
					outList.Add( new InputToAction.DefinitionReference(context, InputToAction.BindingKeySlot.action, inputToActionContext.actions[ i ].action, key, InputToAction.MouseAction.None) );
				}
			}
		}
		
		return outList.ToArray();
	}
	
    // This is for UI selector handling on menus due to temporary contexts
    public void _RemoveContextFromStack( InputToAction.InputContext context )
    {
        m_ContextStack.Remove( context );
    }
    /// <summary>
    /// Refuses to remove the current context, because removal here would leave the current context
    /// missing from the stack. _PopContext handles that case.
    /// </summary>
    public static void RemoveContextFromStack( InputToAction.InputContext context )
    {
        if( instance.m_CurrentContextIndex != context )
        {
            instance._RemoveContextFromStack( context );
        }
    }

    /// <summary>
    /// These axis getters return 0 unless the given context is current, so code for inactive
    /// contexts reads no movement.
    /// </summary>
    public static float Horizontal(InputToAction.InputContext context) 
	{
		if ( instance.m_CurrentContextIndex != context )
		{
			return 0.0f;
		}
		
		return instance.m_MovementAxes.x;
	}
	
	public static float Vertical(InputToAction.InputContext context) 
	{
		if ( instance.m_CurrentContextIndex != context )
		{
			return 0.0f;
		}
		
		return instance.m_MovementAxes.y;
	}
	
	public static float MouseHorizontal(InputToAction.InputContext context) 
	{
		if ( instance.m_CurrentContextIndex != context )
		{
			return 0.0f;
		}

		return instance.m_MouseAxes.x;
	}
	
	public static float MouseVertical(InputToAction.InputContext context) 
	{
		if ( instance.m_CurrentContextIndex != context )
		{
			return 0.0f;
		}

        return instance.m_MouseAxes.y;
    }

    public static float MouseWheel(InputToAction.InputContext context)
    {
        if( instance.m_CurrentContextIndex != context )
        {
            return 0.0f;
        }

        return instance.m_MouseWheel;
    }

    /// <summary>
    /// Zoom-in wins when both zoom actions are held. The step is a fixed 0.1 per call, so the zoom
    /// rate depends on how often the caller polls.
    /// </summary>
    public static float GetZoom( InputToAction.InputContext context )
    {
        float zoom = 0.0f;
        if( IsActionHeld( InputToAction.ActionIndex.CameraZoomIn, context ) )
        {
            zoom += 0.1f;
        }
        else if( IsActionHeld( InputToAction.ActionIndex.CameraZoomOut, context ) )
        {
            zoom -= 0.1f;
        }
        return zoom;
    }
	
	/// <summary>
	/// Returns false for None or a non-current context. It is therefore not the negation of
	/// IsActionHeld, which also returns false in those cases.
	/// </summary>
	public static bool IsActionNotHeld(InputToAction.ActionIndex action, InputToAction.InputContext context)
	{
		if ( action == InputToAction.ActionIndex.None || 
				instance.m_CurrentContextIndex != context )
		{
			return false;
		}

		return !instance.m_Held.Get( (int)action );
	}

    public static bool IsActionHeld( InputToAction.ActionIndex action, InputToAction.InputContext context )
    {
        if ( action == InputToAction.ActionIndex.None || 
                instance.m_CurrentContextIndex != context )
        {
            return false;
        }

        return instance.m_Held.Get( (int)action );
    }

    public static bool IsActionPressed( InputToAction.ActionIndex action, InputToAction.InputContext context )
    {
        if( action == InputToAction.ActionIndex.None || 
                instance.m_CurrentContextIndex != context )
        {
            return false;
        }

        return instance.m_Pressed.Get( (int)action );
    }

    public static bool IsActionReleased( InputToAction.ActionIndex action, InputToAction.InputContext context )
    {
        if( action == InputToAction.ActionIndex.None ||
                instance.m_CurrentContextIndex != context )
        {
            return false;
        }

        return instance.m_Released.Get( (int)action );
    }

	/// <summary>
	/// Returns None for a non-current context even when a binding exists; use GetKeyCode to read
	/// any context's binding.
	/// </summary>
	public static KeyCode Key(InputToAction.ActionIndex action, InputToAction.InputContext context)
	{
		if ( action == InputToAction.ActionIndex.None ||
				 instance.m_CurrentContextIndex != context )
		{
			return KeyCode.None;
		}
		
		return instance.Key( action );
	}	

	public static InputToAction.MouseAction MouseAction(InputToAction.ActionIndex action, InputToAction.InputContext context)
	{
		if ( action == InputToAction.ActionIndex.None ||
				 instance.m_CurrentContextIndex != context )
		{
			return InputToAction.MouseAction.None;
		}
		
		return instance.MouseAction( action );
	}

    /// <summary>
    /// This handler passes client state to the away-from-keyboard detector. It is managed
    /// separately from OnClientStateChanged, which is registered in Awake.
    /// </summary>
    void OnEnable()
    {
        ClientApplication.OnClientApplicationStateChanged += ClientStateChanged;
    }
    void OnDisable()
    {
        ClientApplication.OnClientApplicationStateChanged -= ClientStateChanged;
    }

    /// <summary>
    /// m_DetectAwayFromKeyboard is created in Awake, which Unity runs before OnEnable, so it is set
    /// before this handler can be registered.
    /// </summary>
    public void ClientStateChanged( ClientApplication.ClientState obj )
    {
        m_DetectAwayFromKeyboard.ClientStateChanged( obj );
    }
    
    /// <summary>
    /// These wrappers change the stored Context objects, so the changes last only until LoadSchema
    /// next replaces that context.
    /// </summary>
    public static void EnableAllAndDisableSpecificActions( InputToAction.InputContext context, InputToAction.ActionIndex[] actions, bool resetActionsToDefault )
    {
        if( instance )
        {
            instance.GetContext( context ).EnableAllAndDisableSpecificActions( actions, resetActionsToDefault );
        }
	}

    public static void DisableAllAndEnableSpecificActions( InputToAction.InputContext context, InputToAction.ActionIndex[] actions, bool resetActionsToDefault )
    {
        if( instance )
        {
            instance.GetContext( context ).DisableAllAndEnableSpecificActions( actions, resetActionsToDefault );
        }
    }

    public static void SetMovementAxesEnabledState( InputToAction.InputContext context, bool state )
    {
        if( instance )
        {
            instance.GetContext( context ).SetMovementAxesEnabledState( state );
        }
    }

    public static void SetActionEnabledState( InputToAction.InputContext context, InputToAction.ActionIndex action, bool state )
    {
        if( instance )
        {
            instance.GetContext( context ).SetActionEnabledState( action, state );
        }
    }

    public static void SetAllActionsEnabledState( InputToAction.InputContext context, bool state, bool resetActionsToDefault )
    {
        if( instance )
        {
            instance.GetContext( context ).SetAllActionsEnabledState( state, resetActionsToDefault );
        }
    }
	
    // Cursor lock / unlock
	
    public void _LockCursor( UnityEngine.Object requester, CursorLockMode LockMode )
	{
        // refresh the current state first (in case something was destroyed without a call to unlock the cursor)
        if( LockMode != CursorLockMode.Refresh )
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited. Dead
            // references are pruned only up to the requester's entry, because the loop stops
            // there.
            int unlockerNum = m_CursorUnlockers.Count;
            int foundIndex = -1;

            while( --unlockerNum >= 0 )
            {
                // Refresh skips this whole block, so it only re-applies the state and prunes
                // nothing.
                WeakReference pUnlocker = m_CursorUnlockers[ unlockerNum ];

                // If the unlocker is destroyed remove it from the list
                if( pUnlocker == null || pUnlocker.IsAlive == false || pUnlocker.Target == null )
                {
                    m_CursorUnlockers.RemoveAt( unlockerNum );
                }
                else if( (UnityEngine.Object)pUnlocker.Target == requester )
                {
                    foundIndex = unlockerNum;
                    break;
                }
            }

            // Unlock for an already registered requester and Lock for an unregistered one both
            // leave the list unchanged, so repeated calls are harmless. Example: unlockers A and
            // B; Lock(A) removes A, one entry remains, and the cursor stays unlocked.
            if( foundIndex < 0 && LockMode == CursorLockMode.Unlock )
            {
                m_CursorUnlockers.Add( new WeakReference( requester ) );
            }
            else if( foundIndex >= 0 && LockMode == CursorLockMode.Lock )
            {
                m_CursorUnlockers.RemoveAt( foundIndex );
            }
        }

        // The cursor is locked only when no unlocker remains; any single live entry keeps it free.
        m_CurrentCursorLockedStatus = ( m_CursorUnlockers.Count > 0 ) ? false : true;
         
        // lock it
        Screen.lockCursor = m_CurrentCursorLockedStatus;
	}

    /// <summary>
    /// Unlocks from every requester are forgotten, so the next Refresh locks the cursor.
    /// </summary>
    public void _ClearAllLocks()
    {
        m_CursorUnlockers.Clear();
        _LockCursor( null, CursorLockMode.Refresh );
    }
	
	/// <summary>
	/// Locking only removes this requester's unlock; it does not override other unlockers.
	/// </summary>
	public static void LockCursor(UnityEngine.Object requester)
	{
	    if( instance)
	    {
            instance._LockCursor(requester, CursorLockMode.Lock);
	    }
	}
	
	public static void UnlockCursor(UnityEngine.Object requester)
	{
        if( instance )
        {
            instance._LockCursor(requester, CursorLockMode.Unlock);
        }
    }

    public static void ClearAllLocks()
    {
        if( instance )
        {
            instance._ClearAllLocks();
        }
    }

    /// <summary>
    /// In single player a click on a free cursor forces InGame, and the pause toggle sets the
    /// context to None instead of opening the pause menu.
    /// </summary>
    public static void SetIsSinglePlayer( bool isSinglePlayer )
    {
        if( instance )
        {
            instance.m_IsSinglePlayer = isSinglePlayer;
        }
    }

    public static void PlayerSpawned()
    {
        if( instance )
        {
            instance.GetDetectAwayFromKeyboard().PlayerSpawned();
        }
    }

    /// <summary>
    /// Rebuilt by UpdateCurrentContextAxes at each push, pop and Update. Movement components are
    /// -1, 0 or +1; mouse components are raw axis readings.
    /// </summary>
    private Vector2 m_MovementAxes = Vector2.zero;
    private Vector2 m_MouseAxes = Vector2.zero;

    /// <summary>
    /// Registered cursor unlockers. The cursor is locked exactly when this list is empty at the
    /// last _LockCursor call.
    /// </summary>
    private List<WeakReference> m_CursorUnlockers = new List<WeakReference>();

    /// <summary>
    /// Context stack whose last entry is always m_CurrentContextIndex after a push, pop or set;
    /// removal by _RemoveContextFromStack is kept away from the current entry.
    /// </summary>
    private List<InputToAction.InputContext> m_ContextStack = new List<InputToAction.InputContext>( 8 );
    /// <summary>
    /// Indexed by InputContext value; ten slots, so any context value of ten or more would be out
    /// of range.
    /// </summary>
    private InputToAction.Context[] m_Contexts = new InputToAction.Context[ 10 ];

    private delegate bool SetInputDelegate();
    /// <summary>
    /// Nine slots, indexed by MouseAction value and filled in Awake.
    /// </summary>
    private SetInputDelegate[] m_SetInputDelegates = new SetInputDelegate[ 9 ];

    /// <summary>
    /// Indexed by MouseAction value to translate mouse bindings into KeyCodes in Key; the None
    /// entries have no KeyCode equivalent.
    /// </summary>
    private KeyCode[] mouseToKey = new KeyCode[] {
        KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.Mouse0, KeyCode.Mouse1,
        KeyCode.Mouse2, KeyCode.None, KeyCode.None };

    /// <summary>
    /// True from a click on a free cursor until all mouse buttons are up; while true, the three
    /// mouse-button delegates report false.
    /// </summary>
    private bool m_DisableMouseButtons = false;

    // For giving priority to certain contexts and automatically clearing out temporary overrides once spent
    private InputToAction.InputContext m_LockedContext = InputToAction.InputContext.None;
    /// <summary>
    /// The object that requested the context lock, held weakly; HandleLockedContext unlocks the
    /// cursor on its behalf when the locked context is pushed.
    /// </summary>
    private WeakReference m_LockedContextLocker;

    /// <summary>
    /// Current context, None until the first set or push.
    /// </summary>
    private InputToAction.InputContext m_CurrentContextIndex = InputToAction.InputContext.None;

    /// <summary>
    /// Sized one bit per ActionIndex name, like the arrays Awake creates, which replace these.
    /// </summary>
    BitArray m_Held = new BitArray( Enum.GetNames( typeof( InputToAction.ActionIndex ) ).Length );
    BitArray m_Pressed = new BitArray( Enum.GetNames( typeof( InputToAction.ActionIndex ) ).Length );
    BitArray m_Released = new BitArray( Enum.GetNames( typeof( InputToAction.ActionIndex ) ).Length );

    private float m_MouseWheel = 0.0f;

    /// <summary>
    /// Created in Awake and updated at the end of each Update.
    /// </summary>
    DetectAwayFromKeyboard m_DetectAwayFromKeyboard = null;
}
