/*
 * Pure helpers for scripts that work only on the Stack: clamp a number, join two strings, and
 * measure the distance between two points given as text. Arguments are popped last-first and the
 * single result is pushed back.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace BraveTia.Machine
{
    public class Operations : Class
    {
        public Operations(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
        }

        [ClassMethod("float", "number value, number min, number max", "the float result between the min and max values")]
        public void Clamp()
        {
            var max = Stack.PopNumber();
            var min = Stack.PopNumber();
            var number = Stack.PopNumber();

            // Mathf.Clamp(12, 0, 10) pushes 10; Mathf.Clamp(-3, 0, 10) pushes 0.
            Stack.Push(Mathf.Clamp(number, min, max));
        }

        [ClassMethod("string", "string string1, string string2", "Adds two strings")]
        public void Concatenate()
        {
            var str2 = Stack.PopString();
            var str1 = Stack.PopString();

            Stack.Push(str1 + str2);
        }

        [ClassMethod("Vector3", "string point1, string point2", "Distance between two points")]
        public void Distance()
        {
            var s2 = Stack.PopString();
            var s1 = Stack.PopString();

            // Points are text such as "(0,0,0)" and "(3,4,0)", for which Distance pushes 5.
            var point1 = StringToVector3(s1);
            var point2 = StringToVector3(s2);

            Stack.Push(Vector3.Distance(point1, point2));
        }

        private Vector3 StringToVector3(string sVector)
        {
            // Brackets are stripped only when both are present; the spaces left by splitting "1,
            // 2, 3" are accepted by float.Parse.
            if (sVector.StartsWith("(") && sVector.EndsWith(")"))
            {
                sVector = sVector.Substring(1, sVector.Length - 2);
            }

            string[] sArray = sVector.Split(',');
            // The parts take a point as the decimal separator, whatever the machine's culture.
            return new Vector3(float.Parse(sArray[0], CultureInfo.InvariantCulture), float.Parse(sArray[1], CultureInfo.InvariantCulture), float.Parse(sArray[2], CultureInfo.InvariantCulture));
        }
    }
}
