/*
 * Plays one randomly chosen child component per play, picked either from a weighted bag or from a
 * shuffled no-repeat order, and can load the next choice ahead of time. With preloading on, the
 * next index is picked in advance, and a child that is IPreloadable is asked to preload and to
 * unload after playing. The next PlayInternal then uses that index instead of picking a new one. A
 * new preload is made when preloading is first enabled and whenever an instance finishes playing.
 * InitialiseRandomComponent, called from OnInitialise, has to set up the pick mode before any pick
 * is made.
 */
using System;

using UnityEngine;
using Fabric;
using MathUtils = MathExtensions;

[AddComponentMenu("Fabric/Components/RandomPreloadableAudioComponent")]
public class RandomPreloadableAudioComponent : FabricComponent
{
    [HideInInspector]
    public PlayMode _playMode;
    [HideInInspector]
    public Int32[] _randomWeights;

    //make sure components aren't played twice unless you've played all of them
    private int[] _randomNoRepeatIndexes;
    /// <summary>
    /// Position in _randomNoRepeatIndexes; -1, or a value past the child count, triggers a
    /// reshuffle on the next pick.
    /// </summary>
    private int _randomNoRepeatIndex = -1;

    private bool _preloadNext = false;
    private Shuffler<int> _shuffleBag = new Shuffler<int>();
    /// <summary>
    /// Index already chosen and preloaded for the next play, or -1 when none is pending.
    /// </summary>
    private int _preloadedRandomIndex = -1;

    public RandomPreloadableAudioComponent()
        : base()
    {
    }

    public void EnablePreloadingOfNextSelection()
    {
        if(!_preloadNext)
        {
            _preloadNext = true;
            PreloadNext();
        }
    }

    public void DisablePreloadingOfNextSelection()
    {
        _preloadNext = false;
    }

    private void PreloadNext()
    {
        // Only one preload is pending at a time; PlayInternal consumes it and resets this to -1.
        if (_preloadedRandomIndex >= 0)
        {
            return;
        }

        int randomIndex = PickRandomIndex();
        if (randomIndex >= 0)
        {
            if (_components[randomIndex] as IPreloadable != null)
            {
                (_components[randomIndex] as IPreloadable).Preloadable_Preload(true);
            }
            // The index is stored even when the child is not IPreloadable, so the next play still
            // uses this pick.
            _preloadedRandomIndex = randomIndex;
        }
    }
    
    protected override void OnInitialise( bool overwrite = false )
    {
        base.OnInitialise( overwrite );
        InitialiseRandomComponent( _playMode );
    }
	
	protected override FabricInstance NewInstance()
	{
		RandomFabricInstance returnClass = new RandomFabricInstance();
		InitBaseInstance( returnClass );
		return returnClass;
	}

    protected override void FinishPlaying( FabricInstance instance, double currentTime )
    {
        if(_preloadNext)
        {
            // Each finished play prepares the next pick while preloading is on.
            PreloadNext();
        }
    }

    public void InitialiseRandomComponent( PlayMode playMode )
    {
        if (playMode == PlayMode.RandomWeighted)
        {
            // Missing weights are filled in first, so the bag is built from one weight per child.
            InitialiseWeights();
            UpdateWeights();
        }
        else
        {
            _randomNoRepeatIndexes = new int[_components.Count];
            for (int i = 0; i < _randomNoRepeatIndexes.Length; ++i)
            {
                _randomNoRepeatIndexes[i] = i;
            }
            // In no-repeat mode the order starts out shuffled with _random.
            ArrayExtensions<int>.Shuffle(_randomNoRepeatIndexes, _random);
        }
    }

    internal override void PlayInternal( FabricInstance zInstance, float target, float curve, bool dontPlayComponents )
    {
        RandomFabricInstance instance = (RandomFabricInstance)zInstance;

        // The base call gets dontPlayComponents set to true, and only the chosen child is played
        // below, through its own child instance.
        base.PlayInternal( zInstance, target, curve, true );

        instance._selectedComponent = null;

        if (_preloadedRandomIndex >= 0)
        {
            instance._selectedComponent = _components[_preloadedRandomIndex];
            _preloadedRandomIndex = -1;
        }
        else
        {
            int randomIndex = PickRandomIndex();
            if (randomIndex >= 0)
            {
                instance._selectedComponent = _components[randomIndex];
            }
        }

        if( instance._selectedComponent != null )
        {
            instance._selectedComponent.PlayInternal(GetChildInstance(instance, instance._selectedComponent, true), 0, 0.5f, false);
        }
    }

    private int PickRandomIndex()
    {
        int randomComponent = -1;
        if(_playMode == PlayMode.RandomWeighted)
        {
            if (_components.Count == 0)
            {
                return -1;
            }
            // Draws from the bag built in UpdateWeights.
            randomComponent = _shuffleBag.get();
        }
        else // play mode is Random No Repeat
        {
            if (_randomNoRepeatIndexes.Length == 0)
            {
                return -1;
            }
            randomComponent = 0;
            // With a single child the index is always 0, and the position never advances.
            if (_randomNoRepeatIndexes.Length > 1)
            {
                // A pass ends once every index has been used, and the array is then reshuffled.
                if (_randomNoRepeatIndex == -1 || _randomNoRepeatIndex >= _components.Count)
                {
                    int lastValue = _randomNoRepeatIndexes[_randomNoRepeatIndexes.Length - 1];
                    ArrayExtensions<int>.Shuffle(_randomNoRepeatIndexes, _random);

                    // check for 2 same values in a row due to recycle
                    if (lastValue == _randomNoRepeatIndexes[0])
                    {
                        // Swapping the first two entries keeps one child from playing twice across
                        // a reshuffle: if the old order ended with 1 and the new order is [1, 2,
                        // 0], it becomes [2, 1, 0].
                        int temp = _randomNoRepeatIndexes[0];
                        _randomNoRepeatIndexes[0] = _randomNoRepeatIndexes[1];
                        _randomNoRepeatIndexes[1] = temp;
                    }

                    _randomNoRepeatIndex = 0;
                }
                randomComponent = _randomNoRepeatIndexes[_randomNoRepeatIndex++];
            }
        }

        return randomComponent;
    }

	public override void Pause ( FabricInstance zFabricInstance, bool pause )
	{
		RandomFabricInstance instance = (RandomFabricInstance)zFabricInstance;
		if( instance._selectedComponent != null )
        {
            // Pause reaches only the child currently selected for this instance.
            instance._selectedComponent.Pause(GetChildInstance(instance, instance._selectedComponent, true), pause);
		}
	}
	
	public void InitialiseWeights ()
	{
        FabricComponent[] childComponents = GetChildComponents();
        if (childComponents == null || childComponents.Length == 0)
		{
			return;
		}
		
		// Existing weights are kept only when there is exactly one per child; otherwise every
		// child gets 100, which gives equal chances.
		if(_randomWeights == null || _randomWeights.Length != childComponents.Length)
		{
            _randomWeights = new Int32[childComponents.Length];
            for (int i = 0; i < _randomWeights.Length; ++i)
			{
                _randomWeights[i] = 100;
			}
		}
	}
	
	public void UpdateWeights ()
	{
		_shuffleBag.clear();
		int totalWeight = 0;
		for( int i=0; i < _randomWeights.Length; i++ )
		{
			// totalWeight ends up as the value MathUtils.Hcf folds over all the weights, starting
			// from 0; each weight is divided by it below.
			totalWeight = MathUtils.Hcf( totalWeight, _randomWeights[i] );
		}
		
		for( int i=0; i < _randomWeights.Length; i++ )
		{
			// Each child index goes into the bag weight / totalWeight times, using integer
			// division. If totalWeight is 50 for weights 100 and 50, child 0 gets 2 entries and
			// child 1 gets 1; a totalWeight of 0 gives each child one entry.
			_shuffleBag.addMany( i, totalWeight == 0 ? 1 : _randomWeights[i]/totalWeight );
		}
	}
}
