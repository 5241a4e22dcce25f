/*
 * Produces a 64-bit value from the executing assembly's identity and from metadata tokens of its
 * own nested types, held in memory in encrypted form. ComputeKey first answers calls from other
 * assemblies, or with an unexpected caller on the stack, with a fixed constant; otherwise, under a
 * lock on the shared XteaCipher, it decrypts the stored value, and if that is zero it builds a
 * byte list from the public key token, the assembly name and two interleaved ints, folds it into a
 * ulong with shift-add-xor rounds, XORs in a constant and stores the result with Encrypt. The
 * HashPart classes chain Mixer functions over type tokens, so adding, removing or reordering types
 * changes the value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

internal static class LicenseKeyFactory
{
    /// <summary>
    /// One instance serves both as the encrypted store and as the lock object.
    /// </summary>
    private static XteaCipher cipher;
    static LicenseKeyFactory()
    {
        cipher = new XteaCipher();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static long ComputeKey()
    {
        // A caller from another assembly gets this fixed constant instead of the computed value.
        if (Assembly.GetCallingAssembly()!=typeof(LicenseKeyFactory).Assembly)
        {
            return 5038234971328056794L;
        }
        // NoInlining on this method and the check methods keeps the stack depth that
        // CheckCallingFrame counts on.
        if (!IsCallerTrusted())
        {
            return 5038234971328056794L;
        }
        
		XteaCipher lockObject;
        // The lock keeps the decrypt, build and encrypt sequence from interleaving across threads.
        Monitor.Enter(lockObject = cipher);
        try
        {
            long num = cipher.Decrypt();
            // A decrypted value of zero is treated as not yet built.
            if (num == 0)
            {
                byte[] array2;
                Assembly assembly = Assembly.GetExecutingAssembly();
                List<byte> list = new List<byte>();
                AssemblyName name = null;
                try
                {
                    name = assembly.GetName();
                }
                catch
                {
                    // If GetName throws, the name is parsed from FullName instead.
                    name = new AssemblyName(assembly.FullName);
                }
                array2 = name.GetPublicKeyToken();
                // An empty token is treated as absent, so no token bytes are added.
                if (((array2 != null) && (array2.Length == 0)))
                {
                    array2 = null;
                }  
			    if ((array2 != null))
                {
                    list.AddRange(array2);
                }  
			    list.AddRange(Encoding.Unicode.GetBytes(name.Name));
                int num2 = GetTypeToken(typeof(LicenseKeyFactory));
                int num3 = HashPartTwo.Compute();
                // The eight bytes interleave the two ints: num2 high, num3 byte 2, num2 byte 1,
                // num3 low, num2 byte 2, num3 byte 1, num2 low, num3 high.
                list.Add((byte)(num2 >> 0x18));
                list.Add((byte)(num3 >> 0x10));
                list.Add((byte)(num2 >> 8));
                list.Add((byte)num3);
                list.Add((byte)(num2 >> 0x10));
                list.Add((byte)(num3 >> 8));
                list.Add((byte)num2);
                list.Add((byte)(num3 >> 0x18));
                int count = list.Count;
                ulong num5 = 0;
                // Each byte is added and mixed, then its list slot is zeroed. For a single byte 1:
                // num5 = 1, then 1 + (1 << 20) = 0x100001, then 0x100001 ^ 0x100 = 0x100101.
                for (int i = 0; i != count; i++)
                {
                    num5 += list[i];
                    num5 += num5 << 20;
                    num5 ^= num5 >> 12;
                    list[i] = 0;
                }
                // These final shift rounds spread the last bytes' influence across all 64 bits.
                num5 += num5 << 6;
                num5 ^= num5 >> 0x16;
                num5 += num5 << 30;
                num = (long) num5;
                num ^= 8277157954355824602L;
                cipher.Encrypt(num);
            }
            return num;
        }
        finally
        {
            Monitor.Exit(lockObject);
        }

	}

    [MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsCallerTrusted() {
		if (!CheckCallingFrame())
		{
			return false;
		}
		return true;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
	private static bool CheckCallingFrame() {
		// Frame 0 is CheckCallingFrame, 1 IsCallerTrusted, 2 ComputeKey, Decrypt or Encrypt, and 3
		// that method's caller, whose type must be declared in this assembly.
		StackTrace trace = new StackTrace();
		StackFrame frame = trace.GetFrame(3);
		MethodBase method = frame == null ? null : frame.GetMethod();
		Type declaringType = method == null ? null : method.DeclaringType;
		if (declaringType == typeof(RuntimeMethodHandle))
		{
			return false;
		}
		// A missing frame or method, as when the stack is shallower than four frames, fails the
		// check.
		if (declaringType == null)
		{
			return false;
		}
		if (declaringType.Assembly != typeof(LicenseKeyFactory).Assembly)
		{
			return false;
		}
		return true;
	}

    private static int GetTypeToken(Type o)
    {
        // A metadata token depends on the type's place in the assembly's metadata, so the same
        // source can yield different tokens after types are added.
        return o.MetadataToken;
    }

    private sealed class HashPartOne
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal static int Compute() {
			return unchecked(Mixer.MixThird(Mixer.MixFirst(HashPartFour.Compute() ^ ~-(-~~-~-~-527758449), GetTypeToken(typeof(HashPartSix))), Mixer.MixSecond(GetTypeToken(typeof(HashPartTwo)) ^ GetTypeToken(typeof(HashPartThree)), ~-~-(-~-~~-~-1739381146))));
		}
    }

    private sealed class HashPartTwo
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal static int Compute() {
			// ComputeKey's entry point: through HashPartThree, Five, One, Four and Six it pulls in
			// every HashPart type's token.
			return Mixer.MixThird(Mixer.MixSecond(GetTypeToken(typeof(HashPartFour)), Mixer.MixThird(GetTypeToken(typeof(HashPartTwo)), GetTypeToken(typeof(HashPartFive)))), HashPartThree.Compute());
		}
    }

    private sealed class HashPartThree
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal static int Compute() {
			return Mixer.MixFirst(GetTypeToken(typeof(HashPartThree)), Mixer.MixThird(Mixer.MixSecond(GetTypeToken(typeof(HashPartFive)), GetTypeToken(typeof(HashPartTwo))), Mixer.MixThird(GetTypeToken(typeof(HashPartOne)) ^ unchecked(-~~-~-~-(-~~-172468795)), HashPartFive.Compute())));
		}
    }

    private sealed class HashPartFour
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int Compute() {
			return Mixer.MixFirst(GetTypeToken(typeof(HashPartOne)), GetTypeToken(typeof(HashPartSix)) ^ Mixer.MixSecond(GetTypeToken(typeof(HashPartFour)), Mixer.MixThird(GetTypeToken(typeof(HashPartThree)), HashPartSix.Compute())));
		}
    }

    private sealed class HashPartFive
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int Compute() {
			return Mixer.MixSecond(Mixer.MixSecond(HashPartOne.Compute(), Mixer.MixFirst(GetTypeToken(typeof(HashPartFive)), HashPartFour.Compute())), GetTypeToken(typeof(HashPartThree)));
		}
    }

    private sealed class XteaCipher
    {
		private int first;

		private int second;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal long Decrypt() {
			if ((Assembly.GetCallingAssembly()!=typeof(XteaCipher).Assembly))
            {
                // Callers outside this assembly or failing the stack check get this fixed
                // constant.
                return 2918384L;
            }
            if (!IsCallerTrusted())
            {
                return 2918384L;
            }

			int[] v = new int[4];
			v[3] = unchecked(-~~-(-~-~~-1389232490));
			v[1] = unchecked(-~~-(-~-~~948887429));
			v[2] = unchecked(-~-~~-(-~~1173440702));
			v[0] = ~unchecked(-~-~-(-~~-~908593235));
			int num = this.first;
			int num2 = this.second;
			int num3 = ~unchecked(-(-~-~~-(-~~1640531527)));
			int num4 = unchecked(-~~-~-~-~-~957401308);
				
			for (int i=0; i != 32; i++)
            {
                // Key words are picked by bits 11–12 of the running sum here and bits 0–1 below,
                // the mirror of Encrypt's order.
                num2 -= (num << 4 ^ num >> 5) + num ^ num4 + v[num4 >> 11 & 3];
                num4 -= num3;
                num -= (num2 << 4 ^ num2 >> 5) + num2 ^ num4 + v[num4 & 3];
			}
				
			// The key words are zeroed after use.
			for (int j=0; j != 4; j++)
            {
                v[j] = 0;
            }

			// second becomes the high 32 bits; casting first through uint stops sign extension, so
			// first = -1 adds only 0xFFFFFFFF.
			ulong result = (ulong) num2 << 0x20;
			result |= (uint) num;
			return (long) result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Encrypt(long l) {
			if ((Assembly.GetCallingAssembly()!=typeof(XteaCipher).Assembly))
            {
                return;
            }
            if (!IsCallerTrusted())
            {
                return;
            }
            int[] numArray = new int[4];
            numArray[1] = unchecked(-~~-~-~-~948887425);
            numArray[0] = unchecked(-~-~-~~-~908593240);
            numArray[2] = ~unchecked(-~-~-(-~~-~1173440697));
            numArray[3] = unchecked(-~-~~-(-~~-1389232490));
            int num = ~unchecked(-(-~~-~-~1640531524));
            // The low half goes to num2 and the high half to num3, which end up in first and
            // second, matching Decrypt's packing.
            int num2 = (int) l;
            int num3 = (int) (l >> 0x20);
            // The running sum starts at zero and grows by num each round.
            int num4 = 0;
            int num5 = 0;
            while (num5 != 0x20)
            {
                num2 += (num3 << 4 ^ num3 >> 5) + num3 ^ num4 + numArray[num4 & 3];
                num4 += num;
                num3 += (num2 << 4 ^ num2 >> 5) + num2 ^ num4 + numArray[num4 >> 11 & 3];
                num5++;
            }
            for (int i = 0; i != 4; i++)
            {
                numArray[i] = 0;
            }
            this.first = num2;
            this.second = num3;
        }
    }

    private sealed class HashPartSix
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int Compute() {
			// Built from tokens alone, so the chain of Compute calls ends here.
			return Mixer.MixThird(GetTypeToken(typeof(HashPartSix)), Mixer.MixFirst(GetTypeToken(typeof(HashPartTwo)), Mixer.MixSecond(GetTypeToken(typeof(HashPartFour)), Mixer.MixThird(GetTypeToken(typeof(HashPartOne)), Mixer.MixFirst(GetTypeToken(typeof(HashPartFive)), GetTypeToken(typeof(HashPartThree)))))));
		}
    }

    private static class Mixer
    {
		internal static int MixFirst(int q, int r) {
			int a = q;
			int b = r;
			// Subtraction binds tighter than ^, so this is a ^ (b - constant).
			return a ^ b - unchecked(-~-~-~~-~-437664358);
		}

		internal static int MixSecond(int s, int t) {
			int a = s - unchecked(-~~-(-~-~~-~-1596181217));
			int b = t;
			// Evaluates as a ^ (b + constant), with a already shifted by a constant.
			return a ^ b + unchecked(-~-~~-(-~~-1870670672));
		}

		internal static int MixThird(int u, int v) {
			int a = u;
			int b = v - unchecked(-~-~~-(-~~-~417722629));
			// Wrapping 32-bit arithmetic; u - v uses the original arguments, not the adjusted b.
			return a ^ (b ^ u - v);
		}
    }
}
