/*
 * Builds a horizontal progress strip for a chained match. For each playable stage it clones a
 * stage or checkpoint template, then adds either one bar per round or a single connector bar, and
 * marks each piece as played by comparing it with the current stage and round. Every clone goes
 * into garbage, so the next Initialize destroys the previous ones first. While building, cont adds
 * up negative widths, and AddStagePosition records an offset for each stage. CenterInCurrentStage
 * then moves the clones' shared parent to the offset of the current stage.
 */
using System.Collections.Generic;
using UnityEngine;


public class ChainedModule : MonoBehaviour
{
    public ChainedModuleScrollStage stageTemplate;
    public ChainedModuleScrollStage checkpointTemplate;
    public ChainedModuleScrollBar barTemplate;
    public ChainedModuleScrollBar roundTemplate;
    public ChainedModuleArrowBar startBar;
    public ChainedModuleArrowBar finalBar;

    /// <summary>
    /// Holds every clone made by Initialize; ResetModule destroys them and empties the list.
    /// </summary>
    public List<GameObject> garbage = new List<GameObject>();

    int currentStage;
    int currentRound;
    /// <summary>
    /// A running offset built from the negative widths below.
    /// </summary>
    int cont = 0;
    bool calledFromMainWindow;


    List<float> stagesPosition = new List<float>();
    int START_SPACE = -45;
    int START_WIDTH = -50;
    int BAR_WIDTH = -105;
    int ROUND_BAR_WIDTH = -73;
    int STAGE_WIDTH = -140;
    int CHECKPOINT_WIDTH = -203;


	public void Initialize(SerializableChainedMatch _chainedMacht, int _stage, int _round, bool _calledFromMainWindow, int _hqLevel)
	{

		ResetModule();
		cont = 0;
		currentStage = _stage;
		currentRound = _round;
		calledFromMainWindow = _calledFromMainWindow;

		// The offset starts at -95: the leading space (-45) plus the start bar width (-50).
		cont = START_SPACE + START_WIDTH;
		startBar.gameObject.SetActive(true);
		// The start arrow shows as played once any stage has been passed. The final arrow shows as
		// played only when the current stage equals GetStagesCount(true, ...).
		startBar.Initialize(currentStage > 0);

		finalBar.gameObject.SetActive(true);
		finalBar.Initialize(currentStage == _chainedMacht.GetStagesCount(true, _hqLevel));

		for (int i = 0; i < _chainedMacht.GetStagesCount(false, _hqLevel); i++)
		{
			// A stage that cannot be played at this HQ level gets no item, no position and no bar.
			if (!_chainedMacht.stages[i].StageCanBePlayed(i, _hqLevel))
				continue;

			bool _played = false;
			// A stage counts as played when it comes before the current stage. When the strip is
			// not opened from the main window, a round-based stage (mode other than CHAINED, 0 or
			// RANDOM) at the current index also counts: with current stage 2, stage 2 itself is
			// marked too.
			if ((i < currentStage && currentStage > 0) ||
				(!calledFromMainWindow && i < currentStage + 1 && currentStage + 1 > 0 &&
				 (_chainedMacht.stages[i].matchMode != MatchMode.CHAINED && _chainedMacht.stages[i].matchMode != 0 &&
				  _chainedMacht.stages[i].matchMode != MatchMode.RANDOM)))
				_played = true;
			else
				_played = false;

			//Stage
			if (!_chainedMacht.stages[i].isCheckpoint)
			{
				stageTemplate.gameObject.SetActive(true);
				ChainedModuleScrollStage _stageItem = Instantiate(stageTemplate);
				// Clones are parented under the template's parent without keeping their world
				// position, and then placed at the local origin.
				_stageItem.transform.SetParent(stageTemplate.transform.parent.transform, false);
				_stageItem.transform.localPosition = new Vector3(0, 0, 0);
				_stageItem.Initialize(_chainedMacht, i, _played, calledFromMainWindow, _hqLevel);
				garbage.Add(_stageItem.gameObject);
				cont += STAGE_WIDTH;
			}
			else
			{
				checkpointTemplate.gameObject.SetActive(true);
				ChainedModuleScrollStage _stageItem = Instantiate(checkpointTemplate);
				_stageItem.transform.SetParent(stageTemplate.transform.parent.transform, false);
				_stageItem.transform.localPosition = new Vector3(0, 0, 0);
				_stageItem.Initialize(_chainedMacht, i, _played, calledFromMainWindow, _hqLevel);
				garbage.Add(_stageItem.gameObject);
				cont += CHECKPOINT_WIDTH;
			}
			// Records this stage's offset, keyed by its index i.
			AddStagePosition(cont, i);

			//Rounds
			if (_chainedMacht.stages[i].matchMode != MatchMode.CHAINED && _chainedMacht.stages[i].matchMode != 0 && _chainedMacht.stages[i].matchMode != MatchMode.RANDOM)
			{
				bool _roundPlayed = false;
				int r = _chainedMacht.stages[i].GetRoundsCount(true, _hqLevel);
				for (int j = 0; j < r; j++)
				{
					// A round is filled when it comes before the current round in the current
					// stage, or when the strip is opened from the main window and this is the
					// stage just before the current one. Any stage before the current one is
					// filled anyway through currentStage > i.
					if ((currentStage == i && j < currentRound) || (calledFromMainWindow && currentStage - 1 == i))
						_roundPlayed = true;
					else
						_roundPlayed = false;

					roundTemplate.gameObject.SetActive(true);
					ChainedModuleScrollBar _roundItem = Instantiate(roundTemplate);
					_roundItem.transform.SetParent(barTemplate.transform.parent.transform, false);
					_roundItem.transform.localPosition = new Vector3(0, 0, 0);
					_roundItem.Initialize(_roundPlayed || currentStage > i);
					garbage.Add(_roundItem.gameObject);
					cont += ROUND_BAR_WIDTH;
				}
			}

			//Bars
			if (_chainedMacht.ThereIsAnotherStage(i, _hqLevel))
			{
				// A connector bar is added only when another stage follows and this stage's mode
				// is 0 or RANDOM, so CHAINED stages get neither rounds nor a bar.
				if (_chainedMacht.stages[i].matchMode == 0 || _chainedMacht.stages[i].matchMode == MatchMode.RANDOM)
				{
					barTemplate.gameObject.SetActive(true);
					ChainedModuleScrollBar _bar = Instantiate(barTemplate);
					_bar.transform.SetParent(barTemplate.transform.parent.transform, false);
					_bar.transform.localPosition = new Vector3(0, 0, 0);
					// This condition is true exactly when i < currentStage.
					_bar.Initialize((i < currentStage && i != 0) || (i < currentStage));
					garbage.Add(_bar.gameObject);
					cont += BAR_WIDTH;
				}
			}
		}

		// The templates are hidden again after cloning; they were activated only so that the
		// clones start active.
		roundTemplate.gameObject.SetActive(false);
		barTemplate.gameObject.SetActive(false);
		checkpointTemplate.gameObject.SetActive(false);
		stageTemplate.gameObject.SetActive(false);

		// Moves the final arrow after all the clones in the sibling order.
		finalBar.transform.SetAsLastSibling();

		// Adds one last entry for the end of the strip, used when the stage index is past the
		// stored entries.
		AddStagePosition(cont, stagesPosition.Count + 1);
		CenterInCurrentStage(_stage);
	}

    public void ResetModule()
    {
        for(int i = 0; i<garbage.Count; i++)
        {
            Destroy(garbage[i]);
        }
        garbage.Clear();
    }


    public void AddStagePosition(int _position, int _stageNumber)
    {
        // The stored offset is the running position plus half the width of the grandparent rect
        // plus 70. For a 600-wide rect and a cont of -375, that gives -375 + 370 = -5.
        float _rectWith = transform.parent.parent.GetComponent<RectTransform>().rect.width;

        _rectWith = _rectWith / 2;
        _rectWith = _rectWith + 70;

        // Stage indexes 0 and 1 store 0, which leaves the strip at its origin for them.
        if (_stageNumber > 1)
        {
            stagesPosition.Add(_position + _rectWith);
        }

        else
        {
            stagesPosition.Add(0);
        }
  
    }

    public void CenterInCurrentStage(int _stageNumber)
    {
        RectTransform _module = stageTemplate.transform.parent.GetComponent<RectTransform>();
        float _pos = 0f;
    
        // A stage index past the stored entries falls back to the last offset, which is the end of
        // the strip.
        if(_stageNumber >= stagesPosition.Count )
        {
            _pos = stagesPosition[stagesPosition.Count - 1];
        }
        else
        {
            _pos = stagesPosition[_stageNumber];
        }

        _module.anchoredPosition = new Vector2(_pos, stageTemplate.transform.parent.GetComponent<RectTransform>().anchoredPosition.y);
    }


}
