// Stand-in for PlayMaker's FSM variables (the PlayMaker asset is not available outside Unity): a value holder each.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
    }

    [Serializable]
    public class FsmString : NamedVariable
    {
        [SerializeField] private string value = string.Empty;

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public static implicit operator FsmString(string value)
        {
            return new FsmString {Value = value};
        }

        public override string ToString()
        {
            return value;
        }
    }

    [Serializable]
    public class FsmInt : NamedVariable
    {
        [SerializeField] private int value;

        public int Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public static implicit operator FsmInt(int value)
        {
            return new FsmInt {Value = value};
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    [Serializable]
    public class FsmBool : NamedVariable
    {
        [SerializeField] private bool value;

        public bool Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public static implicit operator FsmBool(bool value)
        {
            return new FsmBool {Value = value};
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    [Serializable]
    public class FsmFloat : NamedVariable
    {
        [SerializeField] private float value;

        public float Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public static implicit operator FsmFloat(float value)
        {
            return new FsmFloat {Value = value};
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    [Serializable]
    public class FsmVector2 : NamedVariable
    {
        [SerializeField] private Vector2 value;

        public Vector2 Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public static implicit operator FsmVector2(Vector2 value)
        {
            return new FsmVector2 {Value = value};
        }
    }

    [Serializable]
    public class FsmVector3 : NamedVariable
    {
        [SerializeField] private Vector3 value;

        public Vector3 Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        [SerializeField] private GameObject value;

        public GameObject Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
