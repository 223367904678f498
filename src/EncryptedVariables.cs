using System;
using Random = UnityEngine.Random;

public class EncryptedVariables
{
    /// <summary>
    /// Зашифрованное число с плавающей запятой.
    /// </summary>
    public struct SafeFloat
    {
        /// <summary>
        /// The stored value is the real number plus the offset, so neither field on its own is the
        /// number.
        /// </summary>
        private float offset;

        private float value;
        
        /// <summary>
        /// Конструктор структуры.
        /// </summary>
        /// <param name="value">Начальное значение.</param>
        public SafeFloat(float value = 0f)
        {
            // With int arguments, Range returns -1000 to 999, because the upper bound is excluded.
            offset = Random.Range(-1000, 1000);

            // Float addition can round, so GetValue may differ slightly from the input. For
            // example, 0.1 + 537 - 537 is not exactly 0.1f.
            this.value = value + offset;
        }

        /// <summary>
        /// Метод, возвращающий дешифрованное значение.
        /// </summary>
        public float GetValue()
        {
            return value - offset;
        }

        /// <summary>
        /// Уничтожает значение.
        /// </summary>
        public void Dispose()
        {
            // After this, GetValue returns 0. As a struct method, it clears only the copy it is
            // called on.
            offset = 0f;

            value = 0f;
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }
        
        /// <summary>
        /// The result gets a new random offset rather than reusing either operand's offset.
        /// </summary>
        public static SafeFloat operator + (SafeFloat f1, SafeFloat f2)
        {
            return new SafeFloat(f1.GetValue() + f2.GetValue());
        }
    }

    /// <summary>
    /// Зашифрованное целочисленное значение.
    /// </summary>
    public struct SafeInt
    {
        private int offset;

        private int value;
        
        /// <summary>
        /// Конструктор структуры.
        /// </summary>
        /// <param name="value">Начальное значение.</param>
        public SafeInt(int value = 0)
        {
            // A new time-seeded Random is made on each construction, so SafeInts created close
            // together can get the same offset.
            System.Random random = new System.Random();

            offset = random.Next(-1000, 1000);

            // Overflow wraps in unchecked context and the subtraction wraps back. For example,
            // int.MaxValue + 5 wraps, then minus 5 gives int.MaxValue again.
            this.value = value + offset;
        }

        /// <summary>
        /// Метод, возвращающий дешифрованное значение.
        /// </summary>
        public int GetValue()
        {
            return value - offset;
        }

        /// <summary>
        /// Уничтожает значение.
        /// </summary>
        public void Dispose()
        {
            offset = 0;

            value = 0;
        }
        
        public override string ToString()
        {
            return GetValue().ToString();
        }
        
        public static SafeInt operator + (SafeInt i1, SafeInt i2)
        {
            return new SafeInt(i1.GetValue() + i2.GetValue());
        }
        
        public static SafeInt operator - (SafeInt i1, SafeInt i2)
        {
            return new SafeInt(i1.GetValue() - i2.GetValue());
        }
    }
}
