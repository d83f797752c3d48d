/*
 * Defines bit flags for role colours, cascade conditions, constraints and user events, plus the
 * role and type records that a match-three board draws from. TripletRole holds one role's flag
 * masks, its per-slot drop rates and the cumulative random bands that RandRole fills in.
 * TripletType groups roles and picks one at random, weighted by each role's drop rate for a given
 * slot index. HasConstraint and HasCascade test that every bit of a mask is set. OnEvent forwards
 * matching events to GameController.onRoleChange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


class Bit
{
    /// <summary>
    /// Returns a mask with only bit x set, so x = 3 gives 8; x above 30 no longer gives a positive
    /// int.
    /// </summary>
    static public int BIT(int x) {
        return 1 << x;
    }
};

class CascadeType {
    /// <summary>
    /// Colour flags take bits 0 to 5, so a set of colours can be combined with | into one int.
    /// </summary>
    public static int C_COLOR1 = Bit.BIT(0);
    public static int C_COLOR2 = Bit.BIT(1);
    public static int C_COLOR3 = Bit.BIT(2);
    public static int C_COLOR4 = Bit.BIT(3);
    public static int C_COLOR5 = Bit.BIT(4);
    public static int C_COLOR6 = Bit.BIT(5);
};

public class CascadeBy
{
    /// <summary>
    /// These flags are meant to be combined into TripletRole.cascadecondition and tested with
    /// HasCascade.
    /// </summary>
    public static int E_TRIPLET = Bit.BIT(0); //三消级联条件2
    public static int E_NEARBYTRIPLET = Bit.BIT(1); //相邻三消级联条件3
    public static int E_EFFECTTRIPLET = Bit.BIT(2); //特效级联条件1
    public static int E_NEARBYEFFECTTRIPLET = Bit.BIT(3); //相邻特效级联条件2
};

class Constraint
{
    public static int L_TRIPLET = Bit.BIT(0); //三消无掉落（有就不能三消）
    public static int L_NEARBYTRIPLET = Bit.BIT(1); //相邻三消不掉落
    public static int L_EFFECTTRIPLET = Bit.BIT(2); //特效三消无掉落（有就不能三消）
    public static int L_NEARBYEFFECTTRIPLET = Bit.BIT(3); //相邻特效三消不掉落
    public static int L_MOVE = Bit.BIT(4); //不能移动
    public static int L_PORTAL = Bit.BIT(5); //不能传送
    public static int L_SWAP = Bit.BIT(6); //可交换
};

class UserEvent
{
    public static int E_POS = Bit.BIT(0); //位置准备
    public static int E_LAYERCHANGE = Bit.BIT(1); //层级改动
    public static int E_MOVE = Bit.BIT(2); //移动
};
public class TripletRole
{
    public int uid;
    public int typesn;
    public int type;     //种类
    public int role;     //类型
    public Int32 cascadeCount;
    public string atlasFile;
    public string defrole;
    public int layer;
    public int constraint;
    public int cascadetype;
    public int cascadecondition;
    public int eventmask;
    public bool randIgnore;
    public float deleteTime = 0.3f;
    public float effectTime = 0.4f;

    /// <summary>
    /// Nine weights, one per slot index passed to RandRole as x; 1.0 everywhere gives every role
    /// the same chance.
    /// </summary>
    public float[] droprate = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };
    /// <summary>
    /// For each slot index, the upper end of this role's band in RandRole's running total, or 0 if
    /// the role was ignored.
    /// </summary>
    public Int32[] randnum = new Int32[9];
    public Boolean HasConstraint(int con) {
        // True only if every bit of con is set in constraint, so a con of 0 is always true.
        // Example: constraint 0b101 with con 0b001 gives true, and with con 0b011 gives false.
        return (con & constraint) == con;
    }
    public Boolean HasCascade(int con) {
        return (con & cascadecondition) == con;
    }
    public void OnEvent(int x, int y,int con,int param) {
        // With no event bits set, nothing is forwarded, even for a con of 0.
        if (eventmask == 0) return;
        if ((con & eventmask) == con) {
            // Arguments reach the callback in the order type, role, x, y, con, param.
            GameController.onRoleChange.Call(new object[] {type,role,x,y,con,param});
        }
    }
    UIAtlas _atlas;
    /// <summary>
    /// Loads the atlas on first access and caches it until Clear unloads it.
    /// </summary>
    public UIAtlas atlas {
        get {
            if (_atlas == null) {
                _atlas = ResourceManager.inst.LoadComponent<UIAtlas>(atlasFile);
            }
            return _atlas;
        }
    }
    /// <summary>
    /// Unloads the atlas only if it was loaded, then resets the counters and the ignore flag and
    /// restores every drop rate to 1.0.
    /// </summary>
    public void Clear() {
        if(_atlas!=null){
            ResourceManager.inst.UnloadComponent(atlasFile);
            _atlas = null;
        }
        cascadeCount = 0;
        eventmask = 0;
        randIgnore = false;
        for (int i = 0; i < droprate.Length; ++i ) {
            droprate[i] = 1.0f;
        }
        Array.Clear(randnum, 0, randnum.Length);
    }
    public void AddCascadeCount() {
        cascadeCount++;
    }
    public int depth {
        get {
            // Example: typesn 2 and role 3 give 23; resetdepth gives 203 for the same pair.
            return typesn*10 + role;
        }
    }

    public int resetdepth {
        get {
            return typesn * 100 + role;
        }
    }
}

public class TripletType
{
    public int type;
    public int sn;
    public Int32 cascadeCount;
    /// <summary>
    /// Unlike a role's drop rates, these start at 0 and TripletType.Clear sets them back to 0.
    /// </summary>
    public float[] droprate = new float[9]; 
    public Int32[] randnum = new Int32[9];
    public List<TripletRole> roles = new List<TripletRole>();

    public void IgnoreRole(int roleidx) {
        roles[roleidx].randIgnore = true;
    }
    public void UnIgnoreAll() {
        foreach (var role in roles) {
            role.randIgnore = false;
        }
    }

    /// <summary>
    /// Weighted pick of a role index for slot x, which must be 0 to 8. Example: rates 1.0 and 0.5
    /// plus one ignored role give bands 1000 and 1500 and a 0 for the third; rn 1200 passes the
    /// first band and returns index 1. Returns -1 when total is 0.
    /// </summary>
    public int RandRole(int x) {
        int total = 0;
        foreach (var role in roles) {
            if (role.randIgnore) {
                role.randnum[x] = 0;continue;
            }
            // The rate is truncated after scaling, so a rate below 0.001 adds no weight.
            var v = (int)(role.droprate[x] * 1000);
            total += v;
            role.randnum[x] = total;
        }
        // The int Range excludes its upper bound, so rn falls in 0 to total-1, inside one band. If
        // every role is ignored or has a zero rate, total is 0 and rn is out of every band.
        int rn = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < roles.Count; ++i) {
            var role = roles[i];
            if (role.randIgnore) continue;
            if (rn < role.randnum[x]) {
                return i;
            }
        }
        return -1;

    }
    public void Clear() {
        Array.Clear(droprate, 0,droprate.Length);
        Array.Clear(randnum, 0,randnum.Length);
        cascadeCount = 0;
        foreach (var role in roles) {
            role.Clear();
        }
    }
}
