/*
 * Exercises ReusableObjectsFactory with an int-keyed Piece and a Maker that counts what it
 * creates, so a test can tell reuse from creation. A Piece hands itself back to its pool on
 * Deactivate, so DeactivateAll and DownReusableObject meet in one path. The last test checks the
 * MD5 helper's rotate and byte-reverse functions and a fresh digest's text.
 */
using System.Collections.Generic;
using RalviDex.ReusableObject;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The pool that every level object goes through, and the digest helpers.
    /// </summary>
    public class PoolAndDigestTests
    {
        private class Piece : IReusableObject<int>
        {
            private readonly ReusableObjectsFactory<int> _pool;
            public Piece(ReusableObjectsFactory<int> pool, int type) { _pool = pool; Type = type; }
            public int Type { get; }
            public bool Active;
            public void Activate() { Active = true; }
            /// <summary>
            /// Deactivate returns the piece to its pool, which is how DeactivateAll empties the
            /// live lists.
            /// </summary>
            public void Deactivate() { Active = false; _pool.DownReusableObject(this); }
        }

        private class Maker : ICreateReusableObject<int>
        {
            public ReusableObjectsFactory<int> Pool;
            public int Made;
            public IReusableObject<int> Create(int type) { Made++; return new Piece(Pool, type); }
        }

        private static (ReusableObjectsFactory<int>, Maker) NewPool()
        {
            var maker = new Maker();
            var pool = new ReusableObjectsFactory<int>(maker);
            // The factory takes the maker in its constructor, and the maker's pieces need the
            // factory, so the link is set afterwards.
            maker.Pool = pool;
            return (pool, maker);
        }

        [Fact]
        public void RiseReusesWhatWasDownedAndCreatesOnlyWhenIdleIsEmpty()
        {
            var (pool, maker) = NewPool();
            var first = pool.RiseReusableObject(1);
            var second = pool.RiseReusableObject(1);
            Assert.NotSame(first, second);
            // Both pieces come from Maker, since nothing is idle yet.
            Assert.Equal(2, pool.GetLiveNumberOfObjects(1));

            pool.DownReusableObject(first);
            Assert.Equal(1, pool.GetLiveNumberOfObjects(1));
            // The downed piece comes back as the same instance, so Made stays at 2.
            Assert.Same(first, pool.RiseReusableObject(1));
            Assert.Equal(2, maker.Made);
        }

        [Fact]
        public void DeactivateAllEmptiesEveryKindAndGetNotUsedDrainsThePool()
        {
            var (pool, _) = NewPool();
            var a = (Piece)pool.RiseReusableObject(1);
            a.Activate();
            pool.RiseReusableObject(2).Activate();
            pool.RiseReusableObject(2).Activate();

            pool.DeactivateAll();

            Assert.False(a.Active);
            Assert.Equal(0, pool.GetLiveNumberOfObjects(1));
            Assert.Equal(0, pool.GetLiveNumberOfObjects(2));
            // The first call returns all three idle pieces and the second returns none, so reading
            // them drains the pool.
            Assert.Equal(3, pool.GetNotUsedObjects().Count);
            Assert.Empty(pool.GetNotUsedObjects());
        }

        [Fact]
        public void DownOfAKindNeverCreatedThrows()
        {
            var (pool, maker) = NewPool();
            // Kind 7 was never risen, so the factory has no entry for it and the lookup throws.
            Assert.Throws<KeyNotFoundException>(() => pool.DownReusableObject(new Piece(pool, 7)));
        }

        [Fact]
        public void RotateLeftAndReverseByte()
        {
            // The top bit wraps to the bottom: rotating 0x80000001 left by 1 gives 0x00000003. A
            // rotation by 32 returns the value unchanged, and ReverseByte swaps the byte order.
            Assert.Equal(0x00000003u, MD5.MD5Helper.RotateLeft(0x80000001u, 1));
            Assert.Equal(0x12345678u, MD5.MD5Helper.RotateLeft(0x12345678u, 32));
            Assert.Equal(0x78563412u, MD5.MD5Helper.ReverseByte(0x12345678u));
            // A fresh digest prints the MD5 start registers, each word's bytes reversed.
            Assert.Equal("0123456789ABCDEFFEDCBA9876543210", new MD5.Digest().ToString());
        }
    }
}
