/*
 * Pairs a UserItem with an integer index in two public fields that the constructor fills and any
 * code can reassign.
 */
using UserItem = LorroRix.Login.LoginShare;

namespace LorroRix.Model
{
    class CPassEntity
    {
        public UserItem userItem;
        public int index;

        public CPassEntity(UserItem userItem, int index)
        {
            this.userItem = userItem;
            this.index = index;
        }
    }
}
