/*
 * Networked totem that tints its sprite and light with its author's team color and pulses the
 * light while active. On the server it destroys itself when its delay elapses or the author is
 * gone. While the author stays within distance, it sets the activate flag and keeps a one-second
 * endurance modifier on the author. Author id, color id and the activate flag are synced vars: the
 * Network-prefixed setters mark dirty bits 1, 2 and 4, and OnSerialize and OnDeserialize handle
 * the values in that same order.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.Networking;

[NetworkSettings(channel = 2)]
public class Totem : NetworkBehaviour {
    private float startTime;

    [SyncVar]
    public int idAuthor = -1;

    [SyncVar]
    private int colorEnumId;
    private Gladiator _author;

    [SyncVar]
    private bool activate;
    private Light lightning;
    private SpriteRenderer sprite;

    public float delay = 10f;
    public float distance = 4.5f;
    public float power = 1f;

    private float lightningEffectValue = 0.5f;

    public Gladiator Author {
        get {
            return _author;
        }
        // Value must be non-null, since its spriteManager color is read and pushed through the
        // synced setter so clients get the team color.
        set {
            _author = value;
            NetworkcolorEnumId = this._author.spriteManager.color;
        }
    }

    void Start() {
        this.startTime = Time.realtimeSinceStartup;

        GameObject.Instantiate(GameData.SINGLETON.FumeeApparitionPrefab, this.transform.position.Duplicate() - Vector3.forward * 1f, Quaternion.identity);

        // Relies on the prefab hierarchy: the sprite is on the first child and the light on that
        // child's first child.
        this.lightning = this.transform.GetChild(0).GetChild(0).GetComponent<Light>();
        this.sprite = this.transform.GetChild(0).GetComponent<SpriteRenderer>();
        // The light color is set only here from the color id known at Start, while Update
        // re-derives the sprite color every frame.
        GladiatorAvatarColorEnum authorColor = (GladiatorAvatarColorEnum)this.colorEnumId;

        Color color = GladiatorAvatarColorEnum_Extension.GetTeamColor(authorColor);
        this.lightning.color = color;
        this.sprite.color = color;
    }

    void Update() {
        GladiatorAvatarColorEnum authorColor = (GladiatorAvatarColorEnum)this.colorEnumId;
        Color color = GladiatorAvatarColorEnum_Extension.GetTeamColor(authorColor);
        this.lightning.enabled = this.activate;


        this.sprite.color = this.activate == false ? Color.white : color;
        // The value cycles over two seconds: during the first second the range eases from 2 to 4,
        // during the second back to 2. For example 1.98 plus 0.05 gives 2.03, which wraps to 0.03.
        // A value of exactly 2 matches neither branch, so the range is unchanged that frame.
        if (this.activate) {
            lightningEffectValue += Time.deltaTime;
            lightningEffectValue = lightningEffectValue <= 2f ? lightningEffectValue : lightningEffectValue - 2f;

            if (lightningEffectValue < 1f) {
                float t = lightningEffectValue;
                lightning.range = 2f + Mathf.SmoothStep(0f, 2f, t);
            } else if (lightningEffectValue < 2f) {
                float t = lightningEffectValue - 1f;
                lightning.range = 2f + Mathf.SmoothStep(2f, 0f, t);
            }
        }

        // Lifetime, activation and the endurance modifier are decided only on the server; clients
        // just render the synced state.
        if (NetworkServer.active == false) {
            return;
        }

        if (this.Author == null) {
            this.OnDead(null);
            return;
        }

        if (this.startTime + this.delay < Time.realtimeSinceStartup) {
            this.OnDead(null);
            return;
        }

        // Writing through Networkactivate marks dirty bit 4 so clients switch the light and sprite
        // color.
        this.Networkactivate = this.IsAuthorNear();
        if (this.IsAuthorNear() == false) {
            return;
        }

        IModifier modifier = this.Author.SkillSystem.GetModifierByName("TotemEndurance");
        float       modifier_delay = 1f;
        if (modifier == null) {
            this.Author.SkillSystem.AddModifier(new SkillStat_Temporary("TotemEndurance", ModifierStatType.ENDURANCE, power, modifier_delay));
        } else if ((modifier.Delay + modifier.TimeStarted - Time.realtimeSinceStartup) < modifier_delay) {
            modifier.Delay = modifier_delay;
            modifier.TimeStarted = Time.realtimeSinceStartup;
        }
    }

    public bool IsAuthorNear() {
        return Vector3.Distance(this.Author.transform.position, this.transform.position) <= this.distance;
    }

    /// <summary>
    /// Server-only: strips the author's endurance modifier before destroying the totem, so it ends
    /// with the totem rather than running out on its own.
    /// </summary>
    public void OnDead(GameObject killer = null) {
        if (NetworkServer.active == false) {
            return;
        }

        if (this.Author != null && this.Author.SkillSystem != null) {
            IModifier modifier = this.Author.SkillSystem.GetModifierByName("TotemEndurance");
            this.Author.SkillSystem.RemoveModifier(modifier);
        }

        Destroy(this.gameObject);
    }

    public void OnDestroy() {
        // Skips the smoke effect once the game has reached the finish state.
        if (GameState.INSTANCE.State == GameStateEnum.FINISH) {
            return;
        }

        if (GameOptions.IsGraphicHighQuality) {
            GameObject.Instantiate(GameData.SINGLETON.FumeeApparitionPrefab, this.transform.position.Duplicate() - Vector3.forward * 1f, Quaternion.identity);
        }
    }

    void UNetVersion() {
    }

    public int NetworkidAuthor {
        get {
            return this.idAuthor;
        }
        [param: In]
        set {
            base.SetSyncVar<int>(value, ref this.idAuthor, 1u);
        }
    }

    public int NetworkcolorEnumId {
        get {
            return this.colorEnumId;
        }
        [param: In]
        set {
            base.SetSyncVar<int>(value, ref this.colorEnumId, 2u);
        }
    }

    public bool Networkactivate {
        get {
            return this.activate;
        }
        [param: In]
        set {
            base.SetSyncVar<bool>(value, ref this.activate, 4u);
        }
    }

    public override int GetNetworkChannel() {
        return 2;
    }

    /// <summary>
    /// A full write sends all three values with no mask. Otherwise the dirty mask is written once,
    /// ahead of the first changed value, and only changed values follow in bit order 1, 2, 4. When
    /// nothing changed, the mask is written anyway and false is returned.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        if (forceAll) {
            writer.WritePackedUInt32((uint)this.idAuthor);
            writer.WritePackedUInt32((uint)this.colorEnumId);
            writer.Write(this.activate);
            return true;
        }
        bool wroteDirtyBits = false;
        if ((base.syncVarDirtyBits & 1u) != 0u) {
            if (!wroteDirtyBits) {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteDirtyBits = true;
            }
            writer.WritePackedUInt32((uint)this.idAuthor);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u) {
            if (!wroteDirtyBits) {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteDirtyBits = true;
            }
            writer.WritePackedUInt32((uint)this.colorEnumId);
        }
        if ((base.syncVarDirtyBits & 4u) != 0u) {
            if (!wroteDirtyBits) {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteDirtyBits = true;
            }
            writer.Write(this.activate);
        }
        if (!wroteDirtyBits) {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return wroteDirtyBits;
    }

    /// <summary>
    /// Reads in exactly the order OnSerialize writes: all three values on the initial state, or
    /// else the mask followed by the flagged values.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        if (initialState) {
            this.idAuthor = (int)reader.ReadPackedUInt32();
            this.colorEnumId = (int)reader.ReadPackedUInt32();
            this.activate = reader.ReadBoolean();
            return;
        }
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0) {
            this.idAuthor = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 2) != 0) {
            this.colorEnumId = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 4) != 0) {
            this.activate = reader.ReadBoolean();
        }
    }
}
