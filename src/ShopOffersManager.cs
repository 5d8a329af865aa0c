/*
 * Manages flow to create the ShopOffer consuming data from the Delta DNA
 * */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Singleton MonoBehaviour that turns DeltaDNA engagement responses into GameOfferProperties,
/// stores them in GameFSM.gameData and keeps GameOffer objects for the current starter pack and
/// special offer; the Download methods fetch, the Save methods persist and initialize, and the
/// getters and setters carry the bought offer between purchase and reward.
/// </summary>
public class ShopOffersManager : MonoBehaviour {
    public delegate void OfferConfigure();
    /// <summary>
    /// Raised after a stored starter pack or special offer finishes Initialize, whether it
    /// succeeded or not.
    /// </summary>
    public event OfferConfigure OnOfferConfigure;

	/// <summary>
	/// Used as the security offer id in non-live builds; live builds use OFFER_SECURITY_CONSUMEID
	/// for both id and consumeId.
	/// </summary>
	private const string PREVIEW_OFFER_SECURITY_ID = "5b9a4d22c17af804f27dd08d";
    private const string LIVE_OFFER_SECURITY_ID = "5acdcc946a211d04ff585f20";
    private const  string OFFER_SECURITY_CONSUMEID = "5acdcc946a211d04ff585f20";
    private const  string OFFER_SECURITY_INAPP = "com.elmenex.gladiatorheroes.specialOfferAfterPack2";
    /// <summary>
    /// Hour 8 is both the Monday cutoff of the security offer window and the hour at which a
    /// security offer expires.
    /// </summary>
    private const int OFFER_SECURITY_HOUR_OF_EXPIRED = 8;
    /// <summary>
    /// Decision point names sent as DeltaDNA engagement requests.
    /// </summary>
    private const string SPECIAL_OFFER_DECISION_POINT = "OffersRequest";
    private const string STARTER_PACK_DECISION_POINT = "StarterPack";
    private const string PLAYER_TIER_DECISION_POINT = "TierRequest";
    private const string ATRIBUTTION_GIFT_DECISION_POINT = "Trophit";

    /// <summary>
    /// Engagement name and parameter key read by GetSavingActivation.
    /// </summary>
    private const string SAVINGS_HARD_COINS = "SavingsHardCoins";
    private const string SAVINGS_HARD_COINS_PARAMETER = "enableSavingsFeature";
    
    /// <summary>
    /// Resource paths returned by GetUnlockClassStatuePath.
    /// </summary>
    private const string SSFEMALE_STATUE_PATH = "Statues/Fighter_Statue_SS_Female";
    private const string DUMB_STATUE_PATH = "Statues/Fighter_Statue_TH_Dumb";
    private const string HULKA_STATUE_PATH = "Statues/Fighter_Statue_TH_Female";

    private const int DEFAULT_TIER_NUMBER = 1;
    
    private static ShopOffersManager instance;

    public static event System.Action OnEventOfferLoaded;
    public ChestRewardGenerator rewardGenerator;
    /// <summary>
    /// Set during a purchase and read back later through the matching getters.
    /// </summary>
    private string bougthOfferId;
    private string bougthOfferConsumeCampaingId;

    public List<OnlineOfferDefinition> TotalOffers = new List<OnlineOfferDefinition>();

    /////////////DEBUG VARIABLES
    [SerializeField]
    private GameOfferProperties debugSpecialOffer;
    [SerializeField]
    private string debugSpecialOfferEndDate;
    [SerializeField]
    private GameOfferProperties debugStarterPack;
    [SerializeField]
    private string debugStarterPackEndDate;

    /// <summary>
    /// Offer objects reused across saves; their properties are overwritten rather than the objects
    /// replaced.
    /// </summary>
    public GameOffer currentStarterPack = new GameOffer();
    public GameOffer currentSpecialOffer = new GameOffer();
    private ChestReward.ChestRewardInfo bougthOfferContent = new ChestReward.ChestRewardInfo();

    public static ShopOffersManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Found lazily on first access and again after OnDestroy clears the cache; stays
                // null when no active ShopOffersManager is found.
                instance = FindObjectOfType(typeof(ShopOffersManager)) as ShopOffersManager;
            }
            return instance;
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Fetches the starter pack and passes true to _callback only when DeltaDNA returned
    /// properties; the editor debug path always passes true.
    /// </summary>
    public void DownloadStarterPack(Action<bool> _callback) {
        if (Application.isEditor && !string.IsNullOrEmpty(debugStarterPack.id)) {
            debugStarterPack.expireDate = DateTime.Parse(debugStarterPackEndDate).ToUniversalTime();
            SaveStarterPack(debugStarterPack);
            _callback.Invoke(true);
        }
        else {
            GetGameOfferPropertiesFromDeltaDna(STARTER_PACK_DECISION_POINT, delegate (GameOfferProperties _gameOfferProperties) {
                //Si no tenia un starter pack almacenado Y un starter pack viene OFERTAR
                if (_gameOfferProperties != null) { 
                    // A new pack is saved unless the stored one was consumed, and it is saved even
                    // then when the new pack allows multiple purchases.
                    if (!GameFSM.gameData.isStarterPackConsumed || _gameOfferProperties.allowMultiplePurchases) {
                        SaveStarterPack(_gameOfferProperties);
                    }
                }
                else if(!GameFSM.gameData.isStarterPackConsumed){
                    // With no response and an unconsumed pack, SaveStarterPack(null) keeps the
                    // stored pack and only re-checks its expiry and initializes it again.
                    SaveStarterPack(_gameOfferProperties);
                }

                if (_callback != null) {
                    _callback.Invoke(!(_gameOfferProperties == null));
                }
            });
        }
    }

    public void DownloadSpecialOffer(Action<bool> _callback) {
        if (Application.isEditor && !string.IsNullOrEmpty(debugSpecialOffer.id)) {
            debugSpecialOffer.expireDate = DateTime.Parse(debugSpecialOfferEndDate).ToUniversalTime();
            SaveSpecialOffer(debugSpecialOffer);
            _callback.Invoke(true);
        }else {
            GetGameOfferPropertiesFromDeltaDna(SPECIAL_OFFER_DECISION_POINT, delegate (GameOfferProperties _gameOfferProperties) {
                //Si no tenia una oferta especial almacenada Y una oferta especial viene OFERTAR
                if (_gameOfferProperties != null) {
                    // The offer is skipped when its consumeId is already in the consumed campaigns
                    // list, unless it allows multiple purchases.
                    if (!GameFSM.gameData.specialOffersCampaingsIdConsumed.Contains(_gameOfferProperties.consumeId) || _gameOfferProperties.allowMultiplePurchases) {
                        SaveSpecialOffer(_gameOfferProperties);
                    }
                }
                //Si no tenia una oferta especial Y no vne una oferta especial DESOFERTAR
                else {
                    // Unlike the starter pack, a missing response always re-checks the stored
                    // special offer, consumed or not.
                    SaveSpecialOffer(_gameOfferProperties);
                }

                if (_callback != null) {
                    _callback.Invoke(!(_gameOfferProperties == null));
                }
            });
        }
    }

    public void DownloadAtributtionGift(Action<bool> _callback) {
        // The request is made only while the gift has not been claimed.
        if (!GameFSM.gameData.isClaimedAttributionGift) {
            // Only a non-null response is saved; a null one leaves the gift unclaimed for the next
            // call.
            GetGameOfferPropertiesFromDeltaDna(ATRIBUTTION_GIFT_DECISION_POINT, delegate (GameOfferProperties _gameOfferProperties) {
                if (_gameOfferProperties != null) {
                    SaveAtributiongift(_gameOfferProperties);
                }

                if (_callback != null) {
                    _callback.Invoke(!(_gameOfferProperties == null));
                }
            });
        }
        else if (_callback != null) {
			// An already claimed gift reports true with no request being made.
			_callback.Invoke(true);
		}
	}

	/// <summary>
	/// Reads the enableSavingsFeature parameter of the SavingsHardCoins engagement and passes it to
	/// _callback; a null response, missing parameters or a missing key leave it false.
	/// </summary>
	public void GetSavingActivation(Action<bool> _callback) {
        DeltaDNA.Engagement _engagement = new DeltaDNA.Engagement(SAVINGS_HARD_COINS);

        DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RequestEngagement(_engagement, response => {
			object _value;
			Dictionary <string, object> _gameParamsDict;
            bool isSavingsSetUp = false;

            if (response != null) {
                bool _sucessfulResponse = response.TryGetValue("parameters", out _value);
                if (_sucessfulResponse) {
                    _gameParamsDict = (Dictionary<string, object>)_value;
                    if (_gameParamsDict.ContainsKey(SAVINGS_HARD_COINS_PARAMETER)) {
                        // The value goes through ToString and bool.Parse, so True or false parse,
                        // but any other text throws FormatException inside the response handler.
                        isSavingsSetUp = bool.Parse(_gameParamsDict[SAVINGS_HARD_COINS_PARAMETER].ToString());
                    }
                }
            }

            if (_callback != null) {
                _callback.Invoke(isSavingsSetUp);
            }
        });
    }

	/// <summary>
	/// Passes false when security offers are off or the server time is outside the weekend window,
	/// and true inside the window whether or not a new offer is saved.
	/// </summary>
	public void CheckForSecutityOffers(Action<bool> _callback) {
		if(!GameFSM.gameData.isSecurityOfferActivate) {
			_callback.Invoke(false);
			return;
		}
		// The window opens on Friday once the hour passes 13, so 13:59 fails and 14:00 passes,
		// covers all of Saturday and Sunday, and closes at 08:00 on Monday.
		DateTime _currentTime = TimeManager.Instance.GetServerTime();
        // 5 - Viernes 13:00
        if (
                (_currentTime.DayOfWeek == DayOfWeek.Friday && _currentTime.Hour > 13) ||
                _currentTime.DayOfWeek == DayOfWeek.Saturday ||
                _currentTime.DayOfWeek == DayOfWeek.Sunday ||
                (_currentTime.DayOfWeek == DayOfWeek.Monday && _currentTime.Hour < OFFER_SECURITY_HOUR_OF_EXPIRED) 
            ) {

			// An offer is only built when neither a special offer nor a starter pack is set and
			// the NewShop segment is not B; otherwise the existing state counts as success.
			if (!ThereIsASpecialOffer() && !ThereIsAStarterPack() && SegmentsBoard.Instance.NewShop != SegmentTypes.B) {
                GameOfferProperties _offer = new GameOfferProperties();

                // Live means a non-debug build with no loaded scene named DeveloperScene.
                bool _IsLive = !Debug.isDebugBuild && !UnityEngine.SceneManagement.SceneManager.GetSceneByName("DeveloperScene").IsValid();

                if (_IsLive) {
                    _offer.id = OFFER_SECURITY_CONSUMEID;
                }else {
                    _offer.id = PREVIEW_OFFER_SECURITY_ID;
                }
				_offer.showDuration = true;
				_offer.allowMultiplePurchases = true;
                // All three in-app slots point at the same product.
                _offer.inApp1Id = OFFER_SECURITY_INAPP;
                _offer.inApp2Id = OFFER_SECURITY_INAPP;
                _offer.inApp3Id = OFFER_SECURITY_INAPP;
                _offer.consumeId = OFFER_SECURITY_CONSUMEID;
                _offer.expireDate = GetSecurityExpiredDate();

                SaveSpecialOffer(_offer);
				_callback.Invoke(true);
			}else {
				_callback.Invoke(true);
			}
		}else {
			_callback.Invoke(false);
		}
	}

	/// <summary>
	/// Keeps only the date part of the shifted server time and sets the time to 08:00, so Friday
	/// plus 3, Saturday plus 2, Sunday plus 1 and Tuesday plus 6 days each land on the following
	/// Monday at 08:00.
	/// </summary>
	private DateTime GetSecurityExpiredDate() {
		DateTime _currentTime = TimeManager.Instance.GetServerTime();

		int day = 0;
		int month = 0;
		int year = 0;

        DateTime _expiredTime = DateTime.MinValue;
		if(_currentTime.DayOfWeek == DayOfWeek.Friday) {
			_expiredTime = _currentTime.AddDays(3);
		}else if(_currentTime.DayOfWeek == DayOfWeek.Saturday) {
			_expiredTime = _currentTime.AddDays(2);
		}else if (_currentTime.DayOfWeek == DayOfWeek.Sunday) {
			_expiredTime = _currentTime.AddDays(1);
		}else if (_currentTime.DayOfWeek == DayOfWeek.Tuesday) {
			_expiredTime = _currentTime.AddDays(6);
		}

		day = _expiredTime.Day;
		month = _expiredTime.Month;
		year = _expiredTime.Year;
		DateTime _dateTime = new DateTime(year, month, day, OFFER_SECURITY_HOUR_OF_EXPIRED, 0, 0);

		return _dateTime;
	}

    /// <summary>
    /// Clears isStarterPackSet first, so ThereIsAStarterPack reports false until Initialize calls
    /// back with its result; a null argument keeps whatever pack gameData already holds.
    /// </summary>
    public void SaveStarterPack(GameOfferProperties _gameOfferProperties) {
        GameFSM.gameData.isStarterPackSet = false;

        if(_gameOfferProperties != null) {
            GameFSM.gameData.SetStarterPackInfo(_gameOfferProperties);
        }

        if (GameFSM.gameData.ThereIsAStaterPack()) {
            currentStarterPack.properties = GameFSM.gameData.GetStarterPackProperties();
            currentStarterPack.isStarterPack = true;
            // A pack whose expiry is not after the server time is dropped from gameData and not
            // initialized, so the flag stays false.
            if (currentStarterPack.properties.expireDate > TimeManager.Instance.GetServerTime()) {
                currentStarterPack.Initialize(delegate (bool obj) {
                    // obj is the Initialize result; listeners are notified and the offer is
                    // tracked even when it is false.
                    GameFSM.gameData.isStarterPackSet = obj;
                    if (OnOfferConfigure != null) {
                        OnOfferConfigure();
                    }
                    EventTracker.Instance.EngageCustom(currentStarterPack.properties);
                });
            }
            else {
                GameFSM.gameData.starterPackProperties = null;
            }
        }
    }

    /// <summary>
    /// Same flow as SaveStarterPack against the special offer fields of gameData, without marking
    /// the offer as a starter pack.
    /// </summary>
    public void SaveSpecialOffer(GameOfferProperties _gameOfferProperties) {
        GameFSM.gameData.isSpecialOfferSet = false;

        if (_gameOfferProperties != null) {
            GameFSM.gameData.SetSpecialOfferInfo(_gameOfferProperties);
        }

        if (GameFSM.gameData.ThereIsASpecialOffer()) {
            currentSpecialOffer.properties = GameFSM.gameData.GetSpecialOfferProperties();
            // The expiry is compared with the server time on every save, so an offer that was
            // valid earlier is dropped on the first save after it expires.
            if (currentSpecialOffer.properties.expireDate > TimeManager.Instance.GetServerTime()) {
                currentSpecialOffer.Initialize(delegate (bool obj) {
                    GameFSM.gameData.isSpecialOfferSet = obj;
                    if (OnOfferConfigure != null) {
                        OnOfferConfigure();
                    }
                    EventTracker.Instance.EngageCustom(currentSpecialOffer.properties);
                });
            }else {
                // Removing the expired offer from gameData leaves isSpecialOfferSet false.
                GameFSM.gameData.specialOfferProperties = null;
            }
        }
    }

    public void SaveAtributiongift(GameOfferProperties _gameOfferProperties) {
        if (_gameOfferProperties != null) {
            GameOffer atributionGift = new GameOffer();
            atributionGift.properties = _gameOfferProperties;
           
            // The gift is only granted when Initialize succeeds: the first offer content becomes a
            // reward with the Gift_Chest model, marked as a gift and stored as pending, and the
            // claimed flag stops later requests. On failure nothing is stored and the next
            // DownloadAtributtionGift asks again.
            atributionGift.Initialize(delegate (bool _succes) {
                if (_succes) {
                	RewardsRegistry finalReward = CreateReward(atributionGift.content.offer1, "Gift_Chest");
                	finalReward.isAGift = true;
                    GameFSM.gameData.isClaimedAttributionGift = true;
                    GameFSM.gameData.StorePendingReward(finalReward);
                    EventTracker.Instance.EngageCustom(_gameOfferProperties);
                }
            });
        }
    }

    /// <summary>
    /// Reflects the last Initialize result, not only whether a pack is stored.
    /// </summary>
    public bool ThereIsAStarterPack() {
        return GameFSM.gameData.isStarterPackSet;
    }

    public GameOffer GetStarterPack() {
        return currentStarterPack;
    }

    public bool ThereIsASpecialOffer() {
        return GameFSM.gameData.isSpecialOfferSet;
    }

    public GameOffer GetSpecialOffer() {
        return currentSpecialOffer;
    }

    public void SetBoughtOfferId(string _offerId) {
        this.bougthOfferId = _offerId;
    }

    /// <summary>
    /// Returns an empty string instead of null when no id was set.
    /// </summary>
    public string GetBoughtOfferId() {
        string _offerId = string.Empty;
        if (!string.IsNullOrEmpty(this.bougthOfferId)) {
            _offerId = this.bougthOfferId;
        }
        return _offerId;
    }

    public void SetConsumeOfferId(string _offerConsumeId) {
        this.bougthOfferConsumeCampaingId = _offerConsumeId;
    }

    /// <summary>
    /// Unlike GetBoughtOfferId, this returns null when nothing was set.
    /// </summary>
    public string GetConsumeOfferId() {
        return this.bougthOfferConsumeCampaingId;
    }

    public void SetBoughtOfferContent(ChestReward.ChestRewardInfo _offer) {
        this.bougthOfferContent = _offer;
    }

    public ChestReward.ChestRewardInfo GetBoughtOfferContent() {
        return this.bougthOfferContent;
    }

    /// <summary>
    /// Requests the decision point and invokes _OnComplete once on every branch; the properties are
    /// non-null only for a fresh, non-cached response whose parameters are non-empty and that also
    /// carries non-null eventParams.
    /// </summary>
    public void GetGameOfferPropertiesFromDeltaDna(string _decisionPoint, Action<GameOfferProperties> _OnComplete) {
        DeltaDNA.Engagement _engagement = new DeltaDNA.Engagement(_decisionPoint);

        DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RequestEngagement(_engagement, response => {
			GameOfferProperties _properties = null;

			object _outputCachedResponse;
			bool _isCachedResponse = false;
			// A cached response yields null, so callers treat it like no offer.
			response.TryGetValue("isCachedResponse", out _outputCachedResponse);
			if (_outputCachedResponse != null) {
				_isCachedResponse = (bool)_outputCachedResponse;
			}

			if (!_isCachedResponse) {
				string _callBackServerString = HSMiniJSON.Json.Serialize(response);
				object _outObject;
				bool _sucessfulResponse = response.TryGetValue("parameters", out _outObject);

				if (_sucessfulResponse) {
					Dictionary<string, string> _stringDictionary = new Dictionary<string, string>();
					Dictionary<string, object> _stringParameterDictionary = new Dictionary<string, object>();
					Dictionary<string, object> _stringEventDictionary = new Dictionary<string, object>();

					_stringParameterDictionary = (Dictionary<string, object>)_outObject;
					if(_stringParameterDictionary != null) {
						foreach (KeyValuePair<string, object> _item in _stringParameterDictionary) {
							// Values are stored with ToString, so a boolean true becomes True,
							// which bool.TryParse later accepts.
							_stringDictionary.Add(_item.Key, _item.Value.ToString());
						}
						if (_stringDictionary.Count > 0) {
							//Si existe el evento, se suman sus diccionarios para obtener la oferta
							_sucessfulResponse = response.TryGetValue("eventParams", out _outObject);
							// Keys from eventParams are merged into the same dictionary; a key
							// present in both makes Add throw ArgumentException.
							if (_sucessfulResponse) {
								_stringEventDictionary = (Dictionary<string, object>)_outObject;
								if(_stringEventDictionary != null) {
									foreach (KeyValuePair<string, object> _item in _stringEventDictionary) {
										_stringDictionary.Add(_item.Key, _item.Value.ToString());
									}
									_properties = GetGameOfferPropertiesFromDictionary(_stringDictionary);
								}
							}
							if (_OnComplete != null) {
								_OnComplete.Invoke(_properties);
							}
						}
						else {
							if (_OnComplete != null) {
								_OnComplete.Invoke(_properties);
							}
						}
					}
					else {
						if (_OnComplete != null) {
							_OnComplete.Invoke(_properties);
						}
					}
				}
				else {
					if (_OnComplete != null) {
						_OnComplete.Invoke(_properties);
					}
				}
			}
			else {
				if (_OnComplete != null) {
					_OnComplete.Invoke(_properties);
				}
			}

        });
    }

    /// <summary>
    /// Builds properties from optional keys; each missing or unparsable key leaves its field at the
    /// GameOfferProperties default.
    /// </summary>
    public GameOfferProperties GetGameOfferPropertiesFromDictionary(Dictionary<string, string> _offerParameters) {
        string _parameter = null;

        GameOfferProperties _gameOfferProperties = new GameOfferProperties();
        bool _isOptionalParameter = _offerParameters.TryGetValue("offerInfoId", out _parameter);
        if (_isOptionalParameter) {
            _gameOfferProperties.id = _parameter;
        }

        // The duration is days before d and hours before h, added to the server time: 2d5h gives 2
        // days 5 hours, 12h gives 12 hours and 3d gives 3 days; unparsable parts count as 0.
        _isOptionalParameter = _offerParameters.TryGetValue("offerInfoDuration", out _parameter);
        if (_isOptionalParameter) {
			int _day = 0;
			int _hour = 0;
			int _daySubstrIndex = 0;
			int _hourSubstrIndex = 0;

			if(_parameter.Contains("d")) {
				_daySubstrIndex = _parameter.IndexOf('d');
				int.TryParse(_parameter.Substring(0, _daySubstrIndex), out _day);
			}
			
			if (_parameter.Contains("h")) {
				_hourSubstrIndex = _parameter.IndexOf('h');
				string _tempOfferHour = string.Empty;
				// When a d was found, the hours sit between the d and the h; otherwise they run
				// from the start of the string.
				if (_daySubstrIndex > 0) {
					_tempOfferHour = _parameter.Substring(_daySubstrIndex + 1, _hourSubstrIndex - _daySubstrIndex - 1);
				}
				else {
					_tempOfferHour = _parameter.Substring(0, _hourSubstrIndex);
				}
				int.TryParse(_tempOfferHour, out _hour);
			}

			DateTime _timeEnd = TimeManager.Instance.GetServerTime();
			_timeEnd = _timeEnd.AddDays(_day);
			_timeEnd = _timeEnd.AddHours(_hour);

			_gameOfferProperties.expireDate = _timeEnd;
        }

        _isOptionalParameter = _offerParameters.TryGetValue("offerInfoShowDuration", out _parameter);
        if (_isOptionalParameter) {
			bool tempOfferDuration = false;
			bool _isParsebleOfferDuration = bool.TryParse(_parameter, out tempOfferDuration);
			if (_isParsebleOfferDuration) {
				_gameOfferProperties.showDuration = tempOfferDuration;
			}
		}

        _isOptionalParameter = _offerParameters.TryGetValue("offerInfoInApp1Id", out _parameter);
        if (_isOptionalParameter) {
            _gameOfferProperties.inApp1Id = _parameter;
        }

        _isOptionalParameter = _offerParameters.TryGetValue("offerInfoInApp2Id", out _parameter);
        if (_isOptionalParameter) {
            _gameOfferProperties.inApp2Id = _parameter;
        }

        _isOptionalParameter = _offerParameters.TryGetValue("offerInfoInApp3Id", out _parameter);
        if (_isOptionalParameter) {
            _gameOfferProperties.inApp3Id = _parameter;
        }

        _isOptionalParameter = _offerParameters.TryGetValue("offerInfoAllowMultiplePurchases", out _parameter);
        if (_isOptionalParameter) {
            bool _tempOfferAllowsMultiplePurchases = false;
            bool _isParsebleAllowsMultiplePurchases = bool.TryParse(_parameter, out _tempOfferAllowsMultiplePurchases);
            if (_isParsebleAllowsMultiplePurchases) {
                _gameOfferProperties.allowMultiplePurchases = _tempOfferAllowsMultiplePurchases;
            }
        }

        // The engagement name becomes consumeId; when it holds one # followed by a date, that date
        // overrides any expiry set from offerInfoDuration, since it is read later.
        _isOptionalParameter = _offerParameters.TryGetValue("responseEngagementName", out _parameter);
        if (_isOptionalParameter) {
            DateTime _tempEngDate = DateTime.MinValue;

            _gameOfferProperties.consumeId = _parameter;

            //"offer#2018-02-13 13:10:00" or "offer#2018-02-13"
            string[] _splitContent = _parameter.Split(new char[] { '#' });
            if (_splitContent.Length == 2) {
                string[] _splitDate = _splitContent[1].Split(new char[] { ' ' });
                // Two space-separated parts mean a full date and time; any other count reads just
                // the date from the first part, at midnight.
                if (_splitDate.Length == 2) {
                    string[] _ymd = _splitDate[0].Split(new char[] { '-' });
                    string[] _hms = _splitDate[1].Split(new char[] { ':' });
                    if (_ymd.Length == 3 && _hms.Length == 3) {
                        int _y = 0;
                        int _m = 0;
                        int _d = 0;
                        int _h = 0;
                        int _mi = 0;
                        int _s = 0;

                        if (int.TryParse(_ymd[0], out _y) &&
                            int.TryParse(_ymd[1], out _m) &&
                            int.TryParse(_ymd[2], out _d) &&
                            int.TryParse(_hms[0], out _h) &&
                            int.TryParse(_hms[1], out _mi) &&
                            int.TryParse(_hms[2], out _s)) {
                            // An out-of-range value such as month 13 makes the DateTime
                            // constructor throw ArgumentOutOfRangeException.
                            _tempEngDate = new DateTime(_y, _m, _d, _h, _mi, _s);
                            _gameOfferProperties.expireDate = _tempEngDate;
                        }
                    }
                } else {
                    string[] _ymd = _splitDate[0].Split(new char[] { '-' });
                    if (_ymd.Length == 3) {
                        int _y = 0;
                        int _m = 0;
                        int _d = 0;

                        if (int.TryParse(_ymd[0], out _y) &&
                            int.TryParse(_ymd[1], out _m) &&
                            int.TryParse(_ymd[2], out _d)) {
                            _tempEngDate = new DateTime(_y, _m, _d);
                            _gameOfferProperties.expireDate = _tempEngDate;
                        }
                    }    
                }
            }
        }

        return _gameOfferProperties;
    }

    /// <summary>
    /// Builds the reward at the meta level that GetFightersTweakedMetalevel returns, using the
    /// given chest model path.
    /// </summary>
    public RewardsRegistry CreateReward(ChestReward.ChestRewardInfo _chestReward, string _chestModelPath) {
        RewardsRegistry finalReward = new RewardsRegistry();

        int _metaLevelEquivalentToMaxFighterLevel = GameFSM.gameData.GetFightersTweakedMetalevel();

        finalReward = rewardGenerator.GenerateReward(_chestReward, _metaLevelEquivalentToMaxFighterLevel, _chestModelPath, false, true);
        return finalReward;

    }

    public string GetUnlockClassStatuePath(FighterTypeUnlockSO.UnlockGroupSerializableContent unlock) {
        string path = string.Empty;
        // TH_COWARD and any group not listed return an empty path.
        switch (unlock.unlockGroup) {
            case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE:
                path = SSFEMALE_STATUE_PATH;
                break;
            case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE:
                path = HULKA_STATUE_PATH;
                break;
            case FighterTypeUnlockSO.UnlockGroup.TH_DUMB:
                path = DUMB_STATUE_PATH;
                break;
            case FighterTypeUnlockSO.UnlockGroup.TH_COWARD:
            default:
                break;
        }
        return path;
    } 
}
