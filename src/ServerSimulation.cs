/*
 * Client side of a remote web service, plus a local shop simulation, kept as one instance across
 * scene loads. login posts the user id and stores the returned session token. Score upload,
 * challenge search and replay download all send that token as 'sess', so they only carry a session
 * after a successful login. A purchase starts in achat, which allows one pending purchase at a
 * time and can detour through a payment request. It ends in do_buy, which builds a
 * semicolon-separated command string and raises ev_achat. Network results reach callers through
 * events, or through a LoadedData holder for replays.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Inspector-editable grant table keyed by product code; do_buy adds coins to the balance and emits
/// each other non-zero count as a consumable.
/// </summary>
[System.Serializable]
public class server_good_info {
    public string productcode;
    public int coins;
    public int revival;
    public int bonus_time;
    public int coin_booster;
    public int invincible;
}

/// <summary>
/// Mutable holder that lets the load_replay coroutine hand its bytes back to the caller; bytes is
/// null after a failed download.
/// </summary>
public class LoadedData {
    public byte[] bytes = null;
}

public class ServerSimulation : Singleton<ServerSimulation> {
    public delegate void achat_status(bool bSuccess, string commande);
    public delegate void feedback(bool bSuccess);
    /// <summary>
    /// Universe and level are zero-based; ids are -1 and scores 0 when no entry was found.
    /// </summary>
    public delegate void proposal(int universe, int level, string friend_nickname, int friendid, int friend_score, string stranger_nickname, int strangerid, int stranger_score);

    public event achat_status ev_achat;
    public event feedback ev_scoring;
    public event feedback ev_login;
    public event proposal ev_random_proposal;

    public server_good_info[] server_goods;

    /// <summary>
    /// Session token; stays empty until a login response has auth '1', and is posted with every
    /// later request.
    /// </summary>
    string cbs_session = string.Empty;
    int userid;

    string current_product = string.Empty;
    /// <summary>
    /// Marks one purchase in flight; set by achat and cleared by do_buy or by a refused payment
    /// callback.
    /// </summary>
    bool f_pending = false;

    /// <summary>
    /// Working balance for the purchase in progress; do_buy subtracts the price, adds granted coins
    /// and reports the result.
    /// </summary>
    int current_solde = 0;

    /// <summary>
    /// Returns the existing instance, or instantiates the ServerSim prefab from Resources, which
    /// must carry this component.
    /// </summary>
    public static ServerSimulation Instance {
        get { 
            ServerSimulation instance = ServerSimulation.InstanceIfExists;
            if (instance) return instance;
            GameObject go = (GameObject) Resources.Load("ServerSim");
            GameObject server = (GameObject)(Instantiate(go));
            server.name = "ServerSim";
            return server.GetComponent<ServerSimulation>();
        }
    }

    /// <summary>
    /// A copy created while another instance is registered destroys itself, so only the first
    /// survives; that one is kept across scene loads.
    /// </summary>
    protected override void Awake() {
        ServerSimulation instance = ServerSimulation.InstanceIfExists;
        if (instance != null) {
            if (instance != this) {
                Debug.LogWarning("un autre serversim est prÃ©sent : niveau=" + Application.loadedLevelName);
                Destroy(this.gameObject);
                return;
            }
        } else {
            Debug.LogError("comportement inattendu");
        }
        DontDestroyOnLoad(this.gameObject);
    }

    public void login(int _userid) {
        userid = _userid;
        // A zero id skips login outside the editor, which leaves the session empty.
        if (userid != 0 || Application.isEditor) {
            StartCoroutine(login_routine());
        }
    }

    IEnumerator login_routine() {
        WWWForm post = new WWWForm();
        post.AddField("id", userid);
        WWW w = new WWW("https://webservices.torsatix.com/user/auth/", post);
        yield return w;
        // Response is XML: auth '1' comes with the session in sess; any other value comes with the
        // reason in error.
        if (w.isDone && string.IsNullOrEmpty(w.error)) {
            // o.k, acces xml !
            string xml_info = w.text;

            XmlDocument doc = new XmlDocument();
            // A null resolver keeps the parser from fetching external resources that the response
            // might reference.
            doc.XmlResolver = null;
            doc.LoadXml(xml_info);

            string cbs_auth = doc.DocumentElement.SelectSingleNode("/response/auth").InnerText;
            if (cbs_auth == "1") {
                cbs_session = doc.DocumentElement.SelectSingleNode("/response/sess").InnerText;
                Debug.Log(">>> loggued in !"+ cbs_auth);
            } else {
                string err = doc.DocumentElement.SelectSingleNode("/response/error").InnerText;
                Debug.LogError("Login : server refuses connection :" + err);
            }
        } else {
            Debug.LogError("erreur de login : communication unity:" + w.error);
        }
        yield break;
    }

    // simule un achat d'un produit de la boutique
    // a t on assez d'argent ?
    public void achat(int credit, string codeproduit, bool bPapayaCurrency) {
        // A second call while one is pending is rejected, and no event is raised for it.
        if (f_pending) {
            Debug.LogError("Dummy Server pending communication");
            return;
        }
        f_pending = true;
        // credit is the caller's current balance; do_buy works on this copy and returns the new
        // balance in the command.
        current_solde = credit;
        current_product = codeproduit;
        if (bPapayaCurrency) {
            // For this currency, the payment request receives this GameObject's name and
            // 'do_buy_cb', the handler below that finishes the purchase. find_price returns 0 for
            // such goods, so do_buy's balance check does not block them.
            Catalogue.Good g = find_good(current_product);
            // pour eviter les attaques de l'interface cote client
            PPY.ShowPayment(g.name, g.description, g.price, g.productcode, this.name, "do_buy_cb");
        } else {
            // Invoke with zero delay defers do_buy instead of running it inside achat, so ev_achat
            // never fires from within this call.
            Invoke("do_buy", 0f);
        }
    }

    /// <summary>
    /// Message has the form 'status;code'. A non-negative status completes the purchase; a negative
    /// one only clears the pending flag, without raising an event.
    /// </summary>
    void do_buy_cb(string message) {
        // 1;id_produit
        string[] ssplit = message.Split(new char[]{';'});
        int ret = int.Parse(ssplit[0]);
        string codeproduct = ssplit[1];
        if (ret >= 0) {
            do_buy();
        } else {
            f_pending = false;
        }
        Debug.Log(message);

        // sinon : produit invalide (modification de l'app du client)
    }

    void do_buy() {
        if (!f_pending) {
            Debug.LogError("pble");
            return;
        }
        string command = string.Empty;
        bool bsuccess = true;
        // find_price gives 0 for unknown or external-currency goods, so those pass the check
        // unless credit itself is negative.
        int price = find_price(current_product);
        if (current_solde < price) {
            bsuccess = false;
        }
        // Subtracted whether or not bsuccess holds: credit 30 with price 50 reports 'coins -20'
        // with bsuccess false.
        current_solde -= price;
        // sends an new amount of money (because the app must increment it or put to zero)
        // sends the product code
        if (current_product.StartsWith("idCharacters_")) {
            command += "product " + current_product + ";";
            // Substring(13) drops the 13-character 'idCharacters_' prefix; idCharacters_ninja
            // yields 'perso ninja;'.
            string character = current_product.Substring(13);
            command += "perso " + character + ";";
        } else if (current_product.StartsWith("idSkins_")) {
            command += "product " + current_product + ";";
            //idSkins_square_white_06
            string the_source = current_product.Substring(8, current_product.Length - 8 - 3); // square_white
            int id_version = int.Parse(current_product.Substring(current_product.Length - 2));
            command += "skin " + the_source + " " + id_version.ToString() + ";";
        } else {
            // if the command is found in the list
            server_good_info extra = find_good_info(current_product);
            if (extra == null) {
                command += "product " + current_product + ";";
            } else {
                if (extra.coins != 0) {
                    current_solde += extra.coins;
                }
                if (extra.coin_booster != 0) {
                    command += "conso coin_booster " + extra.coin_booster.ToString() + ";";
                }
                if (extra.revival != 0) {
                    command += "conso revival " + extra.revival.ToString() + ";";
                }
                
                if (extra.bonus_time != 0) {
                    command += "conso bonus_time " + extra.bonus_time.ToString() + ";";
                }

                if (extra.invincible != 0) {
                    command += "conso invincible " + extra.invincible.ToString() + ";";
                }
            }
        }
        // The balance is the last entry and has no trailing semicolon.
        command += "coins " + current_solde.ToString();
        if (ev_achat != null) {
            ev_achat(bsuccess, command);
        }
        f_pending = false;
    }

    /// <summary>
    /// Linear search: the first entry with the code wins, and null means the code is not listed.
    /// </summary>
    server_good_info find_good_info(string productcode) {
        foreach(server_good_info g in server_goods) {
            if (g.productcode == productcode) {
                return g;
            }
        }
        return null;
    }

    /// <summary>
    /// Searches the game catalogue; returns the first match, or null when the code is absent.
    /// </summary>
    static Catalogue.Good find_good(string codeproduit) {
        foreach(Catalogue.Good g in Game.Instance.m_catalogue.goods) {
            if (g.productcode == codeproduit) {
                return g;
            }
        }
        return null;
    }

    static int find_price(string codeproduit) {
        // find_good
        Catalogue.Good g = ServerSimulation.find_good(codeproduit);
        if (g == null) {
            return 0;
        }
        // External-currency goods cost no coins here; their payment goes through the request made
        // in achat.
        if (g.currencyPapaya == true) {
            // will find the return thanks to papaya
            return 0;
        }
        return g.price;
    }

    public void scoring(int univers, int level, int score, byte[] replay) {
        StartCoroutine(send_routine(univers, level, score, replay));
    }

    IEnumerator send_routine(int univers, int level, int score, byte[] replay) {
        // The server uses 1-based, three-digit names: universe 0, level 4 becomes '001_005'.
        string level_name = string.Format("{0:000}_{1:000}", 1 + univers, 1 + level);
        WWWForm data = new WWWForm();
        data.AddField("sess", cbs_session);
        data.AddField("level", level_name);
        data.AddField("score", score);
        // The replay is optional; without it only session, level and score are posted.
        if (replay != null) {
            data.AddBinaryData("replay", replay);
        }
        Debug.Log(string.Format("level={0} score={1}", level_name, score));
        WWW www = new WWW("https://webservices.torsatix.com/score/add/", data);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            // o.k, acces xml !
            string xml_info = www.text;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml_info);

            // An error node means the score was rejected; otherwise the rank node holds the
            // position.
            XmlNode errnode = doc.SelectSingleNode("/response/error");
            if (errnode != null) {
                Debug.LogError("Login : server refuses connection :" + errnode.InnerText);
                yield break;
            }
            XmlNode ranknode = doc.SelectSingleNode("/response/rank");
            string rank = ranknode.InnerText;
            Debug.Log("Saved, rank is " + rank);
        } else {
            Debug.LogError("erreur en upload : " + www.error);
        }
    }

    void cd_dialog(bool ans) {
        Debug.Log("dialogue="+ans);
    }

    /// <summary>
    /// Coroutine that asks the server for challenges on the given friends' levels and keeps the
    /// distinct race levels among them. It picks one at random and raises ev_random_proposal with
    /// the friend and stranger entries found for that level. The interrupted, error, error-node and
    /// exception paths each raise the fallback proposal (universe 0, level 0, ids -1) when a
    /// listener exists.
    /// </summary>
    public IEnumerator random(PPYUser[] friends) {
        string friends_str = null;
        if (friends != null) {
            foreach(PPYUser friend in friends) {
                // Builds a comma-separated id list: ids 3 and 7 give '3,7'.
                if (friends_str == null) {
                    friends_str = friend.id.ToString();
                } else {
                    friends_str = friends_str + ',' + friend.id.ToString();
                }
            }
        }
        // With no friends, the editor posts a fixed test list and other builds post the player's
        // own id.
        if (friends_str == null) {
            if (Application.isEditor) {
                friends_str = "8,12,16,21,23,24,26";
            } else {
                friends_str = userid.ToString();
            }
        }

        WWWForm post = new WWWForm();
        post.AddField("sess", cbs_session);
        post.AddField("friends", friends_str);
        WWW find = new WWW("https://webservices.torsatix.com/challenge/findByFriends/", post);
        yield return find;
        if (!find.isDone) {
            Debug.LogError("challenge list interrupted.");
            if (ev_random_proposal != null) {
                ev_random_proposal(0, 0, "no friend", -1, 0, "no one", -1, 0);
            }
            yield break;
        }
        if (!string.IsNullOrEmpty(find.error)) {
            Debug.LogError(find.error);
            if (ev_random_proposal != null) {
                ev_random_proposal(0, 0, "no friend", -1, 0, "no one", -1, 0);
            }
            yield break;
        }
        // Parsing and selection run inside try, so any exception ends in the fallback proposal.
        try {

            // o.k, acces xml !
            string xml_info = find.text;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml_info);

            XmlNode errnode = doc.SelectSingleNode("/response/error");
            if (errnode != null) {
                Debug.LogError(errnode.InnerText);
                if (ev_random_proposal != null) {
                    ev_random_proposal(0, 0, "no friend", -1, 0, "no one", -1, 0);
                }
                yield break;
            }
            
            XmlNodeList nodes = doc.SelectNodes("/response/challenge");
            List<string> levels = new List<string>();
            foreach(XmlNode node in nodes) {
                string levelname = node.SelectSingleNode("level_name").InnerText;
                string[] ss = levelname.Split(new char[]{'_'});
                // Turns the server name back into zero-based indices: '002_010' becomes universe
                // 1, level 9.
                int uni = int.Parse(ss[0])-1;
                int lev = int.Parse(ss[1])-1;
                // to survive a bad database
                if (Game.Instance.m_world.universes[uni].levels[lev].type != Stockage.LevelType.race) {
                    continue;
                }
                if (levels.Contains(levelname)==false) {
                    levels.Add(levelname);
                }
            }

            // The integer Range excludes its maximum, so id is a valid index whenever a level
            // exists. With none, levels[0] throws and the catch sends the fallback.
            int id = UnityEngine.Random.Range(0, levels.Count);
            string levelname_r = levels[id];
            string[] ln = levelname_r.Split(new char[]{'_'});
            int universe = int.Parse(ln[0])-1;
            int level = int.Parse(ln[1])-1;
            int friend_id = -1;
            int friend_score = 0;
            string friend_nickname = "a friend";
            int stranger_id = -1;
            int stranger_score = 0;
            string stranger_nickname = "no one";

            // madness order to do
            foreach(XmlNode node in nodes) {
                if (levelname_r != node.SelectSingleNode("level_name").InnerText) {
                    continue;
                }
                if (node.SelectSingleNode ("friend").InnerText == "1") {
                    friend_id = int.Parse(node.SelectSingleNode("user").InnerText);
                    friend_score = int.Parse(node.SelectSingleNode("score").InnerText);
                } else {
                    stranger_nickname = "stranger";
                    stranger_id = int.Parse(node.SelectSingleNode("user").InnerText);
                    stranger_score = int.Parse(node.SelectSingleNode("score").InnerText);
                }
            }
            // The friend's nickname comes from the caller's list; an id missing from it keeps 'a
            // friend'.
            if (friends != null) {
                foreach(PPYUser u in friends) {
                    if (u.id == friend_id) {
                        friend_nickname = u.name;
                    }
                }
            } else {
                Debug.LogWarning("no friends during random computation");
            }

            if (ev_random_proposal != null) {
                // send event with highscore of friend or of a random player (or no one)
                ev_random_proposal(universe, level, friend_nickname, friend_id, friend_score, 
                    stranger_nickname, stranger_id, stranger_score);
            } else {
                Debug.LogWarning("no client for random cb");
            }
        }
        catch {
            Debug.LogError("exception trapped in random");
            // in case it fails, nobody is the winner
            if (ev_random_proposal != null) {
                ev_random_proposal(0, 0, "no friend", -1, 0, "no one", -1, 0);
            } else {
                Debug.LogWarning("no client for random cb");
            }
        }
    }

    /// <summary>
    /// Coroutine that fetches one user's replay for a server level name into ld.bytes. Callers wait
    /// for it to finish and then read ld.bytes, which is null on failure.
    /// </summary>
    public IEnumerator load_replay(string level, int user, LoadedData ld) {
        WWWForm post = new WWWForm();
        post.AddField("sess", cbs_session);
        string req = string.Format("https://webservices.torsatix.com/replay/get/{0}/{1}/", level, user.ToString());
        WWW getreplay = new WWW(req, post);
        yield return getreplay;
        if (string.IsNullOrEmpty(getreplay.error)) {
            Debug.Log("replay download completed");
            ld.bytes = getreplay.bytes;
            yield break;
        } else {
            ld.bytes = null;
            Debug.LogError("replay download failed : "+getreplay.error);
        }
    }
}
