/*
 * Fills the host's scene table with three builder methods, one per scene index; each builder
 * creates its objects directly and wires script fields by plain assignment. Small helpers (Make,
 * Label, Buttons, Box, Ground) set name, parent, local position, activity and collider shape. The
 * level builder layers larger helpers on these for chests, NPCs, projectiles, enemies, bosses,
 * spawn zones and boss arenas. Shared objects such as the Loading view, the Gather view, the
 * dialogue panel and the backpack plaids are made once and handed to several scripts, so every
 * holder points at the same instance. Prefabs are parented under an inactive holder, so their
 * scripts are not activated where they sit.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Builds scenes 0 (main menu), 1 (loading cutscene) and 2 (the level) the way Unity's scene
/// loading would: just the objects, names, tags, layers, components and field values that the
/// scripts look up or are bound to. Art is left out; sprites are blank. Prefabs sit under the
/// inactive "Prefabs" holder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Program loads index 0 first, so the main menu must stay at 0; the other builders are reached
    /// by the indices scripts pass when loading.
    /// </summary>
    public static void Register()
    {
        Host.AddScene(0, MainMenu);
        Host.AddScene(1, Cutscene);
        Host.AddScene(2, Level);
    }

    /// <summary>
    /// Local position is set before the object is switched off, and new objects start active, so
    /// only active: false needs a SetActive call; with no parent the local position is also the
    /// world position.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent);
        g.transform.localPosition = new Vector3(x, y, 0);
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>
    /// The new child takes the given name, so callers choose the name the label sits under, such as
    /// Text, Number or HPText.
    /// </summary>
    static Text Label(Transform parent, string name, string text)
    {
        Text t = Make(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The caption is a child named Text whose text is the button's own name, and the click goes
    /// straight to the given delegate, so the menu's Play button calls Menu.PlayGame.
    /// </summary>
    static Button Buttons(Transform parent, string name, Action onClick)
    {
        Button b = Make(name, parent).AddComponent<Button>();
        b.onClick.AddListener(onClick);
        Label(b.transform, "Text", name);
        return b;
    }

    /// <summary>
    /// Sets size, offset and trigger in one call; offsetY moves the shape up from the pivot, so
    /// Box(player, 0.8, 0.2, true, -1) puts a thin trigger on the bottom edge of the 2-high player
    /// box.
    /// </summary>
    static T Box<T>(GameObject g, float width, float height, bool trigger = false, float offsetY = 0) where T : Collider2D, new()
    {
        T c = g.AddComponent<T>();
        c.size = new Vector2(width, height);
        c.offset = new Vector2(0, offsetY);
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>A solid block tagged Ground on layer 7, with its cells in the tilemap.</summary>
    static GameObject Ground(string name, Tilemap tiles, TileBase tile, int x0, int y0, int x1, int y1, Transform parent = null, bool active = true)
    {
        GameObject g = Make(name, parent, 0, 0, active);
        // The object is centred on the rectangle, so the collider needs no offset: Ground from -30
        // to 430 by -2 to 0 gives centre (200, -1) and a 460 by 2 box. Setting the world position
        // after Make also holds under a parent, as with the arena doors.
        g.transform.position = new Vector3((x0 + x1) / 2f, (y0 + y1) / 2f, 0);
        g.tag = "Ground";
        g.layer = 7;
        Box<BoxCollider2D>(g, x1 - x0, y1 - y0);
        // Cells run from x0 to x1 - 1 and from y0 to y1 - 1, so Block 112..113 by 0..1 fills only
        // cell (112, 0). A null tilemap, as for the arena doors, gives the collider but no cells.
        for (int x = x0; x < x1 && tiles != null; x++)
            for (int y = y0; y < y1; y++) tiles.SetTile(new Vector3Int(x, y, 0), tile);
        return g;
    }

    static GameObject Hint(Transform parent)
    {
        // Starts inactive, two units above its parent, captioned E.
        GameObject hint = Make("Hint", parent, 0, 2, false);
        Label(hint.transform, "Text", "E");
        return hint;
    }

    static RawImage Item(Transform slot, Texture texture)
    {
        GameObject g = Make("Image", slot);
        // Every backpack slot image is tagged PlayerItem and carries a BackpackerUi.
        g.tag = "PlayerItem";
        g.AddComponent<BackpackerUi>();
        RawImage image = g.AddComponent<RawImage>();
        image.texture = texture;
        // An empty slot gets a fully transparent colour, so the six Plaid slots show nothing until
        // given a texture.
        if (texture == null) image.color = new Color(1, 1, 1, 0);
        return image;
    }

    static void MainMenu()
    {
        GameObject menu = Make("Menu");
        Menu script = menu.AddComponent<Menu>();
        script.ui = Make("Panel", menu.transform);
        // ButtonSet starts hidden; the Settings and Close buttons call OpenBunttonSet and
        // CloseBunttonSet on the same Menu script that serves the Panel buttons.
        script.buttonSet = Make("ButtonSet", menu.transform, active: false);
        Buttons(script.ui.transform, "Play", script.PlayGame);
        Buttons(script.ui.transform, "Continue", script.ContinuePlayGame);
        Buttons(script.ui.transform, "Settings", script.OpenBunttonSet);
        Buttons(script.ui.transform, "Quit", script.QuitGame);
        Buttons(script.buttonSet.transform, "Close", script.CloseBunttonSet);
        // Hidden at load; it carries the No save caption.
        GameObject hint = Make("FailLoadHint", menu.transform, active: false);
        hint.AddComponent<FailLoadHint>();
        Label(hint.transform, "Text", "No save");
    }

    static void Cutscene()
    {
        GameObject cutscenes = Make("Cutscenes");
        cutscenes.AddComponent<Cutscenes>();
        // A Scrollbar and a 0% label under Panel, the same shape as the level's Loading view.
        GameObject panel = Make("Panel", cutscenes.transform);
        Make("Scrollbar", panel.transform).AddComponent<Scrollbar>();
        Label(panel.transform, "Text", "0%");
    }

    /// <summary>
    /// Order matters: index 0 is the starting gun (active and tagged Gun), index 1 fills
    /// PrepareGun, and the GunTexture children built in this order are sliced from index 2 for the
    /// first chest.
    /// </summary>
    static readonly string[] gunNames = { "Pixel-Pistol", "Pixel-Rifle", "Pixel-SMG", "Pixel-ShotGun" };

    static void Level()
    {
        // One texture per gun name, named after it; the GunTexture children below take those names
        // too.
        Texture[] textures = Array.ConvertAll(gunNames, n => new Texture(n));
        Transform prefabs = Make("Prefabs", active: false).transform;

        // Ground from x -30 to 430 with its top at y 0, walls at both ends, and the tilemap that
        // the path grid is built from: cell (x, y) holds the unit square above and right of it.
        Tilemap tiles = Make("Grid").AddComponent<Tilemap>();
        TileBase tile = new TileBase();
        Ground("Ground", tiles, tile, -30, -2, 430, 0);
        // Each wall is two units thick and rises to y 20, so the ground and both walls together
        // span x -32 to 432.
        Ground("WallLeft", tiles, tile, -32, -2, -30, 20);
        Ground("WallRight", tiles, tile, 430, -2, 432, 20);
        Ground("Block", tiles, tile, 112, 0, 113, 1); // a block the ground enemies jump
        GriddingMap grid = Make("GriddingMap").AddComponent<GriddingMap>();
        grid.tilemap = new[] { tiles };
        grid.griddingSize = 1;
        grid.length = 464;
        grid.width = 40;
        grid.centre = new Vector3(400, 30, 0);

        // Kept inactive; it only holds one RawImage per gun texture, in gunNames order, for
        // Archive.GunTexture and the first chest's treasures.
        GameObject gunTexture = Make("GunTexture", active: false);
        foreach (Texture t in textures) Make(t.name, gunTexture.transform).AddComponent<RawImage>().texture = t;

        // The player: body, arm bones, sprites and the gun container.
        GameObject player = Make("Player", null, 0, 1);
        // Tag Player and layer 6; the bosses' RectangleAttack masks 1 << 6, which is this layer.
        player.tag = "Player";
        player.layer = 6;
        player.AddComponent<Rigidbody2D>().gravityScale = 5;
        Box<BoxCollider2D>(player, 1, 2);
        Box<BoxCollider2D>(player, 0.8f, 0.2f, true, -1);
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.enemiesSearchDis = 15;
        // The player's own RectangleAttack is centred on Feet, one unit below the pivot, and masks
        // 1 << 9, the layer given to enemies and to the turtle shell.
        RectangleAttack touch = player.AddComponent<RectangleAttack>();
        touch.length = 2;
        touch.width = 1.2f;
        touch.wideCenter = Make("Feet", player.transform, 0, -1).transform;
        touch.layerMask = 1 << 9;
        // Archive's fields are filled at several points in Level (GunTexture, gunFactoryBase,
        // equipGun, backpackerPlaids, views, chest and NPC managers), each where its object is
        // made.
        Archive archive = player.AddComponent<Archive>();
        archive.GunTexture = gunTexture.transform;

        GameObject body = Make("Body", player.transform);
        body.AddComponent<Animator>().Play("Idle");
        body.AddComponent<SpriteRenderer>();
        Body bodyScript = body.AddComponent<Body>();

        GameObject guns = Make("Guns", player.transform, 0, 0.5f);
        archive.gunFactoryBase = guns.AddComponent<GunFactoryBase>();
        foreach (string n in gunNames)
        {
            // Only the pistol starts active and tagged Gun; the other three are inactive. Each gun
            // has a muzzle child at (0.6, 0.1).
            GameObject gun = Make(n, guns.transform, 0, 0, n == gunNames[0]);
            if (n == gunNames[0]) gun.tag = "Gun";
            gun.AddComponent<SpriteRenderer>();
            Make("muzzle", gun.transform, 0.6f, 0.1f);
        }

        GameObject arm = Make("Arm", player.transform, 0, 0.5f);
        Aim aim = arm.AddComponent<Aim>();
        aim.body = body.transform;
        aim.arm = arm;
        aim.gunControl = guns.transform;
        Make("bone_5", arm.transform, -0.1f, 0);
        // bone_7 sits 0.2 along Arm and bone_8 another 0.2 along bone_7, so without rotation the
        // forearm is 0.4 from Arm and Shou 0.7; Body.jian gets the forearm.
        Transform forearm = Make("bone_8", Make("bone_7", arm.transform, 0.2f, 0).transform, 0.2f, 0).transform;
        Make("Shou", forearm, 0.3f, 0);
        bodyScript.jian = forearm;
        foreach (string n in new[] { "arm back up", "arm back down", "arm front up", "arm front down" })
            Make(n, arm.transform).AddComponent<SpriteRenderer>();

        // Starts at y 6, five above the player's start, and is the only object in the scene tagged
        // MainCamera.
        GameObject cameraObject = Make("MainCamera", null, 0, 6);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraController>().target = player.transform;

        // The canvas and its views.
        GameObject ui = Make("Ui");
        ui.AddComponent<UiController>().aim = aim;
        GameObject backpacker = Make("Backpacker", ui.transform);
        EquipGun equipGun = backpacker.AddComponent<EquipGun>();
        // NowGun shows the pistol and PrepareGun the rifle, matching gun 0 and gun 1.
        Item(Make("NowGun", backpacker.transform).transform, textures[0]);
        Item(Make("PrepareGun", backpacker.transform).transform, textures[1]);
        Transform plaids = Make("Plaids", backpacker.transform).transform;
        // Six empty slots, Plaid1 to Plaid6; this plaids Transform goes to Archive, GunGrade and
        // every chest.
        for (int i = 1; i <= 6; i++) Item(Make("Plaid" + i, plaids).transform, null);
        // DefaultGun holds another pistol image, and EquipGun keeps its Transform in pixel_Pistol.
        equipGun.pixel_Pistol = Item(Make("DefaultGun", backpacker.transform).transform, textures[0]).transform;
        aim.backpacker = backpacker.transform;
        archive.equipGun = equipGun;
        archive.backpackerPlaids = plaids;

        // One hidden Gather view, with a Money number and a Gun image, handed to every chest built
        // by Chest.
        GameObject gather = Make("Gather", ui.transform, active: false);
        Label(Make("Money", gather.transform).transform, "Number", "0");
        Make("Gun", gather.transform).AddComponent<RawImage>();
        archive.saveView = Make("Save", ui.transform, active: false);
        Label(archive.saveView.transform, "Text", "Saved");
        GameObject loading = Make("Loading", ui.transform, active: false);
        Make("Scrollbar", loading.transform).AddComponent<Scrollbar>();
        Label(loading.transform, "Text", "0%");
        // The Loading view is shared: Transmission.loadView below gets this same object.
        archive.LoadingView = loading;

        GameObject status = Make("StatusBar", ui.transform);
        status.AddComponent<PlayerStateUi>();
        status.AddComponent<GunStatusUi>().backpacker = backpacker.transform;
        Label(status.transform, "Grade", "");
        GameObject lifebar = Make("Lifebar", status.transform);
        Make("HPSlider", lifebar.transform).AddComponent<Slider>();
        Label(lifebar.transform, "HPText", "");
        GameObject money = Make("Money", status.transform);
        Label(money.transform, "Number", "");
        Label(money.transform, "ChangeNumber", null);
        Label(status.transform, "BulletCount", "");
        Make("Image", Make("NowGun", status.transform).transform).AddComponent<RawImage>();
        Make("Image", Make("PrepareGun", status.transform).transform).AddComponent<RawImage>();
        // Starts hidden, captioned Reloading, and is held by Aim.
        aim.getBulletHint = Make("GetBulletHint", status.transform, active: false);
        Label(aim.getBulletHint.transform, "Text", "Reloading");

        // DieView starts hidden; its Revive button calls Archive.DieLoadGame.
        controller.dieView = Make("DieView", ui.transform, active: false);
        Buttons(controller.dieView.transform, "Revive", archive.DieLoadGame);

        // A second Menu: the Pause button sits on the PauseMenu root, so it stays shown while
        // Panel and ButtonSet start hidden.
        GameObject pause = Make("PauseMenu", ui.transform);
        Menu pauseMenu = pause.AddComponent<Menu>();
        pauseMenu.ui = Make("Panel", pause.transform, active: false);
        pauseMenu.buttonSet = Make("ButtonSet", pause.transform, active: false);
        Buttons(pause.transform, "Pause", pauseMenu.PauseManu);
        Buttons(pauseMenu.ui.transform, "Resume", pauseMenu.RetrunGame);
        Buttons(pauseMenu.ui.transform, "Settings", pauseMenu.OpenBunttonSet);
        Buttons(pauseMenu.ui.transform, "MainMenu", pauseMenu.RetrunMainManu);
        Buttons(pauseMenu.buttonSet.transform, "Close", pauseMenu.CloseBunttonSet);

        GameObject shop = Make("GunGrade", ui.transform, active: false);
        GunGrade gunGrade = shop.AddComponent<GunGrade>();
        Make("Content", Make("Viewport", Make("Scroll View", shop.transform).transform).transform);
        Buttons(shop.transform, "Close", gunGrade.Close);
        gunGrade.equipGun = equipGun;
        gunGrade.backpacker = plaids;
        gunGrade.gunFactoryBase = archive.gunFactoryBase;
        gunGrade.player = controller;
        // The shop row prefab sits under the inactive Prefabs holder, with an image, Grade and
        // Money labels, and a Button whose listener does nothing.
        GameObject plaid = Make("Plaid", prefabs);
        Make("Image", plaid.transform).AddComponent<RawImage>();
        Label(plaid.transform, "Grade", "0");
        Label(plaid.transform, "Money", "0");
        Buttons(plaid.transform, "Button", () => { });
        gunGrade.plaidPrefab = plaid;

        GameObject dialogue = Make("Dialogue", ui.transform, active: false);
        Label(dialogue.transform, "Text", "");

        // The peaceful places along the ground, before the spawn zones.
        GameObject ladder = Make("Ladder", null, -10, 5);
        ladder.tag = "Ladder";
        ladder.AddComponent<SpriteRenderer>();
        // The trigger is 10 high and centred at y 5, so it reaches from the ground top at y 0 to y
        // 10.
        Box<BoxCollider2D>(ladder, 1, 10, true);

        // The open-ground chest holds 50 money and starts shown; the arena chests hold 200 and
        // start hidden.
        TreasureBox chest = Chest("TreasureBox", null, 10, 50, gather, plaids);
        chest.treasures = gunTexture.GetComponentsInChildren<RawImage>()[2..]; // the SMG and the shotgun

        GameObject chair = Make("Chair", null, 18, 1);
        chair.tag = "Chair";
        chair.AddComponent<SpriteRenderer>();
        Box<BoxCollider2D>(chair, 2, 2, true);
        // Archive's dialogueHint is the chair's E hint.
        archive.dialogueHint = Hint(chair.transform);

        // Village and the festival are hidden at load; the blacksmith's and village head's
        // SpecialEvent arrays refer to them.
        GameObject village = Make("Village", null, 70, 1, false);
        village.AddComponent<SpriteRenderer>();
        GameObject festival = Make("VillageHeadEvent", null, 36, 3, false);
        festival.AddComponent<SpriteRenderer>();

        Blacksmith blacksmith = Npc<Blacksmith>("Blacksmith", 26, 4, dialogue);
        // Same length as the blacksmith's textAll (4); the village head's array has 3 entries for
        // its 3 texts.
        blacksmith.SpecialEvent = new[] { shop, null, village, village };
        blacksmith.needDisappear = true;
        blacksmith.needFollow = true;
        VillageHead villageHead = Npc<VillageHead>("VillageHead", 34, 3, dialogue);
        villageHead.SpecialEvent = new[] { null, festival, null };
        villageHead.villages = new[] { village };

        GameObject teleporter = Make("Teleporter", null, 42, 1);
        teleporter.AddComponent<SpriteRenderer>();
        Box<BoxCollider2D>(teleporter, 2, 2, true);
        Transmission transmission = teleporter.AddComponent<Transmission>();
        // The destination sits at x 60, 18 to the right of the teleporter.
        transmission.destination = Make("TeleportTarget", null, 60, 1).transform;
        transmission.dialogueHint = Hint(teleporter.transform);
        transmission.loadView = loading;

        // Managers, pools and their prefabs.
        Make("PausedPlayer").AddComponent<PausedPlayer>();
        BulletManager bullets = Make("BulletManager").AddComponent<BulletManager>();
        bullets.bulletPrefab = Projectile<Bullet>("Bullet", prefabs).gameObject;
        EnemiesBulletManager enemyBullets = Make("EnemiesBulletManager").AddComponent<EnemiesBulletManager>();
        enemyBullets.poolSize = 5;
        enemyBullets.bulletPrefabs = new GameObject[4];
        // Four enemy bullet prefabs, EnemyBullet0 to EnemyBullet3, all built alike, with a pool
        // size of 5.
        for (int i = 0; i < 4; i++) enemyBullets.bulletPrefabs[i] = Projectile<EnemiesBullet>("EnemyBullet" + i, prefabs).gameObject;

        GameObject coin = Make("Coin", prefabs);
        coin.AddComponent<Money>();
        Rigidbody2D coinBody = coin.AddComponent<Rigidbody2D>();
        coinBody.drag = 2;
        // A solid 0.4 box with a larger 0.6 trigger around it, and drag 2.
        Box<BoxCollider2D>(coin, 0.4f, 0.4f);
        Box<BoxCollider2D>(coin, 0.6f, 0.6f, true);
        coin.AddComponent<SpriteRenderer>();
        Make("MoneyPool").AddComponent<MoneyPool>().moneyPrefab = coin;

        EnemiesPool pool = Make("EnemiesPool").AddComponent<EnemiesPool>();
        pool.poolSize = 2;
        pool.player = player.transform;
        // Array order is the index used by Zone's prefab argument and by the casts below: 0
        // AngryPig, 1 Rock, 2 Turtle, 3 Bee, 4 Ghost, 5 Rino, 6 RockBoss, 7 SmallRock, 8 BeeBoss;
        // reordering shifts both. Enemy arguments after prefabs are width, height, gravity, hp,
        // move, jump, atkRange, searchRange and money, so Bee and Ghost have gravity 0 and get
        // drag 5.
        pool.enemiesPrefabs = new[]
        {
            Enemy<AngryPig>("AngryPig", prefabs, 0.8f, 0.8f, 3, 5, 3, 10, 3, 12, 3),
            Enemy<Rock>("Rock", prefabs, 0.9f, 0.9f, 3, 6, 2, 10, 0, 12, 3),
            Turtle(prefabs),
            Enemy<Bee>("Bee", prefabs, 1, 1, 0, 4, 4, 0, 8, 15, 3),
            Enemy<Ghost>("Ghost", prefabs, 1, 1, 0, 5, 3, 0, 4, 15, 3),
            Boss<Rino>("Rino", prefabs, 3, 250, 4, 25, 2, 15),
            Boss<RockBoss>("RockBoss", prefabs, 3, 100, 3, 25, 12, 15),
            Enemy<Rock>("SmallRock", prefabs, 0.6f, 0.6f, 3, 2, 3, 8, 0, 12, 1),
            Boss<BeeBoss>("BeeBoss", prefabs, 0, 100, 5, 0, 10, 20),
        };
        ((Ghost)pool.enemiesPrefabs[4].GetComponentInChildren<Enemie>()).maxAtkRange = 10;
        // Ghost's animator state colours are set here: Idle is opaque white and DisIdle is fully
        // transparent.
        Animator ghostAnimator = pool.enemiesPrefabs[4].GetComponentInChildren<Animator>();
        ghostAnimator.stateColors["Idle"] = Color.white;
        ghostAnimator.stateColors["DisIdle"] = new Color(1, 1, 1, 0);
        // Rino's Sprint state speed is set to -12.
        pool.enemiesPrefabs[5].GetComponentInChildren<Animator>().stateSpeeds["Sprint"] = -12;
        BeeBoss beeBoss = (BeeBoss)pool.enemiesPrefabs[8].GetComponentInChildren<Enemie>();
        beeBoss.reentrantPosition = new Transform[5];
        // Five points under the BeeBoss root: x -10, -5, 0, 5, 10 and y 6, 7, 8, 7, 6 from 8 - |i
        // - 2|, an arch peaking over the centre.
        for (int i = 0; i < 5; i++) beeBoss.reentrantPosition[i] = Make("Reentrant" + i, pool.enemiesPrefabs[8].transform, i * 5 - 10, 8 - Math.Abs(i - 2)).transform;

        // Spawn zones after the peaceful places; the bosses sit behind arena doors.
        Zone("PigZone", 100, 1, 0);
        Zone("RockZone", 130, 1, 1);
        Zone("TurtleZone", 160, 1, 2);
        Zone("BeeZone", 190, 4, 3);
        Zone("GhostZone", 220, 4, 4);
        TreasureBoxManage chests = Make("TreasureBoxManage").AddComponent<TreasureBoxManage>();
        // Order: the open-ground chest, then the Rino, RockBoss and BeeBoss arena chests.
        chests.treasureBoxs = new[]
        {
            chest,
            Arena(Zone("RinoZone", 260, 1, 5), gather, plaids),
            Arena(Zone("RockBossZone", 310, 1, 6), gather, plaids),
            Arena(Zone("BeeBossZone", 360, 1, 8), gather, plaids),
        };
        archive.treasureBoxManage = chests;
        NpcManege npcs = Make("NpcManege").AddComponent<NpcManege>();
        npcs.npcs = new Npc[] { blacksmith, villageHead };
        archive.npcManege = npcs;
    }

    static TreasureBox Chest(string name, Transform parent, float x, int money, GameObject gather, Transform plaids, bool active = true)
    {
        // Placed at y 1 with x local to the parent; Arena replaces this with a world position.
        GameObject g = Make(name, parent, x, 1, active);
        g.AddComponent<Animator>().Play("Idle");
        g.AddComponent<SpriteRenderer>();
        Box<BoxCollider2D>(g, 2, 2, true);
        TreasureBox box = g.AddComponent<TreasureBox>();
        box.dialogueHint = Hint(g.transform);
        box.gather = gather;
        box.backpackerPlaids = plaids;
        box.money = money;
        // Starts with no treasures; in Level only the first chest is given some.
        box.treasures = new RawImage[0];
        return box;
    }

    /// <summary>An NPC whose texts are placeholder lines of this scene's own, two to a text.</summary>
    static T Npc<T>(string name, float x, int texts, GameObject dialogue) where T : Npc, new()
    {
        // Every NPC stands at y 1 with a 2 by 2 trigger and its own E hint, and shares the single
        // dialogue panel.
        GameObject g = Make(name, null, x, 1);
        g.AddComponent<SpriteRenderer>();
        Box<BoxCollider2D>(g, 2, 2, true);
        T npc = g.AddComponent<T>();
        npc.npcName = name;
        npc.dialogue = dialogue;
        npc.dialogueHint = Hint(g.transform);
        npc.textAll = new TextAsset[texts];
        for (int i = 0; i < texts; i++) npc.textAll[i] = new TextAsset($"{name} text {i} line 1\n{name} text {i} line 2");
        return npc;
    }

    static T Projectile<T>(string name, Transform prefabs) where T : Component, new()
    {
        GameObject g = Make(name, prefabs);
        T script = g.AddComponent<T>();
        // Gravity 0 and a 0.3 trigger box, so projectiles are not pulled down and only register
        // overlaps.
        g.AddComponent<Rigidbody2D>().gravityScale = 0;
        Box<BoxCollider2D>(g, 0.3f, 0.3f, true);
        g.AddComponent<SpriteRenderer>();
        return script;
    }

    /// <summary>A pooled enemy: a root whose child holds the script, with a birth point beside it.</summary>
    static GameObject Enemy<T>(string name, Transform prefabs, float width, float height, float gravity, float hp, float move,
        float jump, float atkRange, float searchRange, int money, bool boss = false) where T : Enemie, new()
    {
        GameObject root = Make(name, prefabs);
        // Root and child share the name; Boss finds the child by it, and the birth point is made
        // as the child's sibling.
        GameObject g = Make(name, root.transform);
        // Bosses are tagged Boss, all others Enemie; every enemy goes on layer 9.
        g.tag = boss ? "Boss" : "Enemie";
        g.layer = 9;
        Rigidbody2D body = g.AddComponent<Rigidbody2D>();
        body.gravityScale = gravity;
        // A flyer's drag takes a hit's push away within about a second.
        if (gravity == 0) body.drag = 5;
        // A small enemy fits in a path grid cell, its pivot at its feet, so that it stands on the node above the ground.
        float feet = boss ? 0 : height / 2 - 0.1f;
        // Only Turtle gets a capsule; every other enemy gets a box of the same size and offset.
        if (typeof(T) == typeof(Turtle)) Box<CapsuleCollider2D>(g, width, height, false, feet);
        else Box<BoxCollider2D>(g, width, height, false, feet);
        g.AddComponent<Animator>().Play("Idle");
        g.AddComponent<SpriteRenderer>();
        // Bosses get no FindWay.
        if (!boss) g.AddComponent<FindWay>();
        T enemy = g.AddComponent<T>();
        enemy.enemieName = name;
        // HP starts full, equal to maxHp.
        enemy.maxHp = enemy.HP = hp;
        enemy.movePower = move;
        enemy.jumpPower = jump;
        enemy.atkRange = atkRange;
        enemy.searchRange = searchRange;
        // Every enemy gets followRange 80, whatever its kind.
        enemy.followRange = 80;
        enemy.moneyNumber = money;
        enemy.brithPoint = Make("BirthPoint", root.transform).transform;
        // The muzzle sits on the left edge at the collider's centre height, so AngryPig's is at
        // (-0.4, 0.3).
        Make("muzzle", g.transform, -width / 2, feet);
        return root;
    }

    static GameObject Turtle(Transform prefabs)
    {
        GameObject root = Enemy<Turtle>("Turtle", prefabs, 0.9f, 0.8f, 3, 6, 1.5f, 10, 10, 12, 3);
        Turtle turtle = (Turtle)root.GetComponentInChildren<Enemie>();
        // Turtle is 0.9 by 0.8, so feet is 0.3 and the first muzzle is at (-0.45, 0.3); muzzle2
        // mirrors it at (0.45, 0.3).
        turtle.muzzle = new[] { turtle.transform.Find("muzzle"), Make("muzzle2", turtle.transform, 0.45f, 0.3f).transform };
        // A second Enemie-tagged, layer-9 collider with the same capsule shape as the body,
        // carrying its own TurtleShell with 3 HP.
        GameObject shell = Make("Shell", turtle.transform);
        shell.tag = "Enemie";
        shell.layer = 9;
        Box<CapsuleCollider2D>(shell, 0.9f, 0.8f, false, 0.3f);
        TurtleShell shellScript = shell.AddComponent<TurtleShell>();
        shellScript.maxHp = shellScript.HP = 3;
        return root;
    }

    /// <summary>A boss with a RectangleAttack on the player's layer from its feet up.</summary>
    static GameObject Boss<T>(string name, Transform prefabs, float gravity, float hp, float move, float jump, float atkRange, float searchRange) where T : Enemie, new()
    {
        // Every boss is 3 by 3 and worth 10 money, and is centred on its pivot because feet is 0
        // for bosses.
        GameObject root = Enemy<T>(name, prefabs, 3, 3, gravity, hp, move, jump, atkRange, searchRange, 10, true);
        GameObject g = root.transform.Find(name).gameObject;
        RectangleAttack attack = g.AddComponent<RectangleAttack>();
        attack.length = 3;
        attack.width = 4;
        // Feet sits 1.5 down, on the bottom edge of the 3-high box.
        attack.wideCenter = Make("Feet", g.transform, 0, -1.5f).transform;
        attack.layerMask = 1 << 6;
        return root;
    }

    static EnemiesBirth Zone(string name, float x, float y, int prefab)
    {
        GameObject g = Make(name, null, x, y);
        // Zones go on layer 11 with a 2 by 2 trigger and an amount of 1; enemieNumber is the index
        // into enemiesPrefabs.
        g.layer = 11;
        Box<BoxCollider2D>(g, 2, 2, true);
        EnemiesBirth birth = g.AddComponent<EnemiesBirth>();
        birth.enemieNumber = prefab;
        birth.amount = 1;
        return birth;
    }

    /// <summary>Doors 15 either side of the zone, open until the player is inside, and a chest revealed when the boss dies.</summary>
    static TreasureBox Arena(EnemiesBirth zone, GameObject gather, Transform plaids)
    {
        // For RinoZone at x 260: the doors fill x 244..245 and 275..276 from y 0 to 10, and the
        // chest stands at (268, 1).
        int x = (int)zone.transform.position.x;
        // The doors pass a null tilemap, so they get a collider but no tiles, and they start
        // inactive under the zone.
        zone.door_Left = Ground("DoorLeft", null, null, x - 16, 0, x - 15, 10, zone.transform, false);
        zone.door_Right = Ground("DoorRight", null, null, x + 15, 0, x + 16, 10, zone.transform, false);
        TreasureBox chest = Chest("TreasureBox", zone.transform, 0, 200, gather, plaids, false);
        // This world position replaces the local x 0 given by Chest.
        chest.transform.position = new Vector3(x + 8, 1, 0);
        zone.TreasureBox = chest.gameObject;
        return chest;
    }
}
