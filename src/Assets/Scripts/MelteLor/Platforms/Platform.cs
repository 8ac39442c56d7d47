/*
 * A persistent MonoBehaviour base that platform subclasses extend to supply save/load,
 * leaderboard, stat and button-label services, while the base class handles pause dialogs for
 * controller disconnects and for user sign-out and sign-in. Start registers the static instance,
 * loads three dialog prefabs and then calls the subclass's init. Dialogs are opened through
 * InstantiateDialogAndPause and closed through TryDestroyDialogAndUnpause. These raise and lower a
 * shared "Paused" counter in GameState, so time resumes only when the last overlapping pause ends.
 * Subclasses report user changes through UserSignedIn and UserSignedOut, and Update reopens the
 * signed-out dialog and polls the Confirm button.
 */
using System.Collections.Generic;
using UnityEngine;
using MelteLor.Platforms;
using GUI;
using Rewired;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;



namespace MelteLor.Platforms
{
    public abstract class Platform : MonoBehaviour
    {
        /// <summary>
        /// A value of -1 means no user is assigned. UserSignedIn adopts the first id it receives
        /// while this is negative, and ChangeProfileYes and Restart set it back to -1.
        /// </summary>
        protected int _currentUserId = -1;
        /// <summary>
        /// Scales every rumble intensity requested through startGamepadRumble; subclasses may
        /// change it.
        /// </summary>
        protected float _rumbleIntensityMultiplier = 1;

        // The primary instance of the platform functionality.
        private static Platform _instance;
        /// <summary>
        /// Assigned in Start, so it is null until the first Platform's Start has run; a later
        /// Platform's Start replaces it.
        /// </summary>
        public static Platform instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Looked up by name from PlatformAssets in Start, before init runs.
        /// </summary>
        private GameObject _controllerDisconnectedPrefab;
        private GameObject _userSignedOutPrefab;
        private GameObject _confirmNewUserPrefab;

        /// <summary>
        /// Each of these is null when no dialog of that kind is on screen. Update and UserSignedIn
        /// test them to avoid duplicate dialogs and to know which pause levels to release.
        /// </summary>
        private GameObject _controllerDisconnectedInstance;
        private GameObject _userSignedOutInstance;
        private GameObject _confirmNewUserInstance;
        private int _newUserId;
        /// <summary>
        /// While true and no dialog is showing, Update reopens the signed-out dialog every frame.
        /// </summary>
        private bool _currentUserDisconnected;

        //this functions to create properly the stage scenes.
        public abstract Dictionary<string, string> stages
        {
            get;
        }

        private void Start()
        {
            // Keeps this object alive when Restart reloads the main screen with
            // LoadSceneMode.Single.
            DontDestroyOnLoad(gameObject);
            _instance = this;

            _controllerDisconnectedPrefab = PlatformAssets.getAsset("ControllerDisconnectionDialog");
            _userSignedOutPrefab = PlatformAssets.getAsset("ProfileSignOutDialog");
            _confirmNewUserPrefab = PlatformAssets.getAsset("ChangeProfileDialog");

            // Called last so the subclass can rely on the instance and the prefabs being set.
            init();
        }

        public abstract void init();

        public abstract IIOHandler<T> getIOHandler<T>(string filename);

        public abstract ILeaderboardHandler getLeaderboardHandler(string leaderboardName);

        public abstract IStatHandler getStatHandler(string statName);

        /// <summary>
        /// Fetches the handler through the subclass and applies the change. The handler is returned
        /// so the caller can poll its completion.
        /// </summary>
        public virtual IStatHandler AddStat(string statName, int value)
        {
            IStatHandler stat;
            stat = getStatHandler(statName);
            stat.addStat(value);
            return stat;
        }

        public virtual IStatHandler SetStat(string statName, int value)
        {
            IStatHandler stat;
            stat = getStatHandler(statName);
            stat.setStat(value);
            return stat;
        }

        // after adding the prefab to the menu from a singleton setting the focus of that prefab for capture the input events.
        private void SetInputFocus(GameObject focusGameObject)
        {
            // Expects a GameObject named "Root" in the loaded scene; the focus change is delivered
            // to it as a message.
            GameObject root = GameObject.Find("Root");

            // Passing null hands focus back to the game's current menu, or to Root when there is
            // no GameController or no open menu. UserSignedIn relies on this when the game
            // resumes.
            if (focusGameObject == null)
            {
                GameController game = TryGetGameController();

                focusGameObject = (game == null || game.CurrentMenuInstance == null) ? root
                    : game.CurrentMenuInstance;
            }

            root.SendMessage("setFocus", focusGameObject);
        }

        //in this function it instantiates the prefab in to the scene and pause the game.
        private GameObject InstantiateDialogAndPause(GameObject prefab)
        {
            // Opens the game's own pause menu first, if the game is running, and then also raises
            // the pause counter.
            TryPauseGameController();

            Vector3 v =
                    new Vector3(0.0f, 0.0f, -9f);

            Quaternion q = Quaternion.identity;
            // Raises the counter by one level. Each dialog opened here must be matched by one
            // TryDestroyDialogAndUnpause or TryUnpause.
            TryPause();
            return Instantiate(prefab, v, q);
        }

        // in this fucntion if this is a game controller , tries to pause.
        protected void TryPauseGameController()
        {
            // The game's start-button handler toggles pause, so it is called only while
            // GameRunning; otherwise an already paused game would be resumed.
            GameController game = TryGetGameController();
            if (game != null && game.GameRunning)
            {
                game.OnStartButton();
            }
        }

        private GameController TryGetGameController()
        {
            // Returns null when Root has no GameController component.
            return GameObject.Find("Root")
                .GetComponent<GameController>();
        }

        // unpause
        private void TryDestroyDialogAndUnpause(GameObject instance)
        {
            // if instance is null, it means the prefab has not been instantiated and will be bypassed
            if (instance == null)
            {
                return;
            }

            Destroy(instance);
            TryUnpause();
        }

        public void TryPause()
        {
            // Time.timeScale is set to 0 on every call, even if the game is already frozen; the
            // counter records the depth.
            ChangePauseStack(1);
            Time.timeScale = 0;
        }

        public void TryUnpause()
        {
            // Time resumes only when the counter returns to zero. For example, two dialogs give a
            // count of 2; the first call lowers it to 1 and time stays frozen, and the second
            // lowers it to 0 and resumes.
            if (ChangePauseStack(-1))
            {
                Time.timeScale = 1;
            }
        }

        // in this function it checks if any controllers are connected or disconnected.
        public virtual void PlayerControllerConnectionChanged(bool connected)
        {
            if (connected)
            {
                // On reconnect, a profile mismatch reported by the subclass is handled as a
                // sign-out of the current user, before the disconnect dialog is closed.
                if (!CheckProfileFromCurrentOliverController())
                {
                    UserSignedOut(_currentUserId);
                }
                TryDestroyDialogAndUnpause(_controllerDisconnectedInstance);
                _controllerDisconnectedInstance = null;

            }
            else
            {
                // The reference is kept so that the reconnect branch can destroy the dialog and
                // release its pause level.
                _controllerDisconnectedInstance =
                    InstantiateDialogAndPause(_controllerDisconnectedPrefab);
            }
        }

        /// <summary>
        /// Returns true when the counter moves between zero and non-zero in either direction. With
        /// n=0 and +1, it sets 1 and returns true. With n=1 and -1, it sets 0 and returns true.
        /// With n=0 and -1, it returns false at once and leaves the stored value unchanged.
        /// </summary>
        private bool ChangePauseStack(int amount)
        {
            int n = GameState.GetInt("Paused");
            Debug.LogErrorFormat("Pause stack {0} incremented by {1}", n, amount);
            // if we would go negative (and thus lose the pause), return false
            if (n <= 0 && amount < 0)
            {
                return false;
            }

            bool needsToPause = n == 0;
            n += amount;

            bool needsToUnpause = n == 0;
            GameState.SetInt("Paused", n);

            return needsToUnpause || needsToPause;
        }

        // called every frame to show the signed-out dialog or check for a profile change request.
        protected virtual void Update()
        {
            // Reopens the signed-out dialog when the user is still marked disconnected but neither
            // dialog is shown. This happens, for example, in the frame after ChangeProfileNo
            // clears the change dialog.
            if (_currentUserDisconnected && _userSignedOutInstance == null && _confirmNewUserInstance == null)
            {
                _userSignedOutInstance = InstantiateDialogAndPause(_userSignedOutPrefab);
                SetInputFocus(_userSignedOutInstance);
            }
            else if (_userSignedOutInstance != null)
            {
                // While the signed-out dialog is open, the Confirm button is checked every frame.
                CheckConfirmActionToChangeProfile();
            }
        }

        private void CheckConfirmActionToChangeProfile()
        {
            // Falls back to Rewired's system player when the "Oliver" player is not playing, so
            // the button can still be read.
            Rewired.Player player = ReInput.players.GetPlayer("Oliver");
            if (!player.isPlaying)
            {
                player = ReInput.players.GetSystemPlayer();
            }
            if (player.GetButtonDown("Confirm"))
            {
                requestProfileChange();
            }
        }

        // if user signs out returns.
        protected void UserSignedOut(int userId)
        {
            // Sign-outs of any user other than the current one are ignored.
            if (userId != _currentUserId)
            {
                return;
            }

            _currentUserDisconnected = true;
            _userSignedOutInstance = InstantiateDialogAndPause(_userSignedOutPrefab);
            SetInputFocus(_userSignedOutInstance);
            Debug.LogWarning("Platform: Current user disconnected.");
        }

        /// <summary>
        /// There are four cases. With no current user, the id is adopted. With the current user
        /// still present, the sign-in is only logged. When the current user returns, both dialogs
        /// close and their pause levels are released. A different user signing in while the current
        /// one is away is asked to switch.
        /// </summary>
        protected void UserSignedIn(int userId)
        {
            // if user is not assigned to anyone, auto-assign
            if (_currentUserId < 0)
            {
                _currentUserId = userId;
                _currentUserDisconnected = false;

                UpdateUser();
                Debug.LogWarningFormat("Platform: Setting current user id to {0}", userId);
            }
            else if (!_currentUserDisconnected)
            {
                Debug.LogWarningFormat("Platform: Another user signed in. Id={0}, Current={1}", userId,
                    _currentUserId);
            }
            else if (userId == _currentUserId)
            {
                Debug.LogWarningFormat("Platform: User {0} logged back in. Resuming game.", userId);

                _currentUserDisconnected = false;
                // Focus is moved back to the menu or Root before the dialogs that held it are
                // destroyed.
                SetInputFocus(null);
                TryDestroyDialogAndUnpause(_userSignedOutInstance);
                _userSignedOutInstance = null;
                // A null instance is skipped, so this does nothing when only the signed-out dialog
                // was open.
                TryDestroyDialogAndUnpause(_confirmNewUserInstance);
                _confirmNewUserInstance = null;
            }
            else
            {
                AskToChangeUser(userId);
            }
        }

        protected void AskToChangeUser(int userId)
        {
            Debug.LogWarningFormat("Platform: Another user signed in. Asking to replace current user {0} for {1}", _currentUserId, userId);
            _newUserId = userId;

            // The change dialog raises the counter before the signed-out dialog lowers it. The
            // count therefore never reaches zero in between, and time stays frozen.
            _confirmNewUserInstance = InstantiateDialogAndPause(_confirmNewUserPrefab);

            ConfirmMenu confirmMenu = _confirmNewUserInstance.GetComponent<ConfirmMenu>();
            // These callbacks only clear the stored reference and release one pause level.
            confirmMenu.yesMethod = ChangeProfileYes;
            confirmMenu.noMethod = ChangeProfileNo;

            SetInputFocus(_confirmNewUserInstance);
            TryDestroyDialogAndUnpause(_userSignedOutInstance);
            _userSignedOutInstance = null;
        }

        protected void ChangeProfileYes()
        {
            // Cleared so that the next UserSignedIn adopts the incoming user after the reload.
            _currentUserId = -1;
            _currentUserDisconnected = false;
            _confirmNewUserInstance = null;

            // Releases the level raised when the change dialog opened, before the main screen is
            // reloaded.
            TryUnpause();
            Restart();
        }

        protected void ChangeProfileNo()
        {
            // The user stays marked disconnected, so Update reopens the signed-out dialog on the
            // next frame.
            _currentUserDisconnected = true;
            _confirmNewUserInstance = null;

            TryUnpause();
        }

        protected abstract void UpdateUser();

        protected abstract bool CheckProfileFromCurrentOliverController();

        public abstract void enableInput();

        public abstract void requestProfileChange();

        // reloads the main screen scene.
        public virtual void Restart()
        {
            //Either we logged out or we switched users, so our current user is useless now.
            _currentUserId = -1;

            // The subclass's stages map must contain the key "MainScreen". Single mode replaces
            // every loaded scene.
            SceneManager.LoadScene(stages["MainScreen"], LoadSceneMode.Single);
        }

        public abstract GameObject getGamepadButton(string name, GameObject button);

        public void startGamepadRumble(float intensity, Players players)
        {
            intensity *= _rumbleIntensityMultiplier;

            // Players.Both rumbles both players; any other value does nothing.
            switch (players)
            {
                case Players.Oliver:
                    StartGamepadRumbleForPlayer(intensity, ReInput.players.GetPlayer("Oliver"));
                    break;
                case Players.Squire:
                    StartGamepadRumbleForPlayer(intensity, ReInput.players.GetPlayer("Squire"));
                    break;
                case Players.Both:
                    StartGamepadRumbleForPlayer(intensity, ReInput.players.GetPlayer("Oliver"));
                    StartGamepadRumbleForPlayer(intensity, ReInput.players.GetPlayer("Squire"));
                    break;
                default:
                    break;
            }
        }

        public void stopGamepadRumble(Players players)
        {
            switch (players)
            {
                case Players.Oliver:
                    StopGamepadRumbleForPlayer(ReInput.players.GetPlayer("Oliver"));
                    break;
                case Players.Squire:
                    StopGamepadRumbleForPlayer(ReInput.players.GetPlayer("Squire"));
                    break;
                case Players.Both:
                    StopGamepadRumbleForPlayer(ReInput.players.GetPlayer("Oliver"));
                    StopGamepadRumbleForPlayer(ReInput.players.GetPlayer("Squire"));
                    break;
                default:
                    break;
            }
        }

        private void StartGamepadRumbleForPlayer(float intensity, Rewired.Player player)
        {
            intensity *= _rumbleIntensityMultiplier;

            // Every vibration motor on every joystick that supports vibration receives the same
            // intensity.
            for (int i = 0; i < player.controllers.joystickCount; i++)
            {
                Rewired.Joystick joystick = player.controllers.Joysticks[i];
                if (joystick.supportsVibration)
                {
                    // set vibration motors
                    for (int j = 0; j < joystick.vibrationMotorCount; j++)
                    {
                        joystick.SetVibration(j, intensity);
                    }
                }
            }
        }

        private void StopGamepadRumbleForPlayer(Rewired.Player player)
        {
            for (int i = 0; i < player.controllers.joystickCount; i++)
            {
                Rewired.Joystick joystick = player.controllers.Joysticks[i];
                if (joystick.supportsVibration)
                {
                    // set vibration motors
                    for (int j = 0; j < joystick.vibrationMotorCount; j++)
                    {
                        joystick.StopVibration();
                    }
                }
            }
        }
    }
}
