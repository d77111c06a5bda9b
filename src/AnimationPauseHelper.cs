using UnityEngine;
using VelveZo.Core.GameInstancing;

/// <summary>
/// A MonoBehaviour that will automatically pause and resume any animation it is attached to.
/// Helpful when making pause states.
/// </summary>
public class AnimationPauseHelper : MonoBehaviour
{
    private RalraniaGameInstance _gameInstance;
    private Animator _animator;

    /// <summary>
    /// Subscribes only when the controller is a RalraniaGameController. Otherwise the animator never
    /// pauses.
    /// </summary>
    private void Awake()
    {
        _animator = GetComponent<Animator>();
        RalraniaGameController gameController = GameManager.main.gameController as RalraniaGameController;
        if(gameController != null)
        {
            _gameInstance = gameController.mainRalraniaInstance as RalraniaGameInstance;
            _gameInstance.OnGamePause += OnGamePause;
            _gameInstance.OnGameResume += OnGameResume;
        }
    }

    /// <summary>
    /// Unsubscribes so the game instance stops calling into this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if(_gameInstance != null)
        {
            _gameInstance.OnGamePause -= OnGamePause;
            _gameInstance.OnGameResume -= OnGameResume;
        }
    }

    private void OnGamePause()
    {
        // The Animator may be missing, so both handlers check for it.
        if(_animator)
        {
            _animator.speed = 0f;
        }
    }

    private void OnGameResume()
    {
        if(_animator)
        {
            // Resume always restores speed 1, not the speed the animator had before the pause.
            _animator.speed = 1f;
        }
    }
}
