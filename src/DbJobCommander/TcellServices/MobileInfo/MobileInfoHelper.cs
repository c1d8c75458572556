/*
 * Gives callers one remotable entry point to the mobile info survey data: messages, their pages,
 * page items, posts, post items, results and answer reports. Almost every method is a thin
 * pass-through. It either takes an entity from the caller or builds an empty one, calls the
 * matching instance method on it, and hands back the entity, a count or a list, so the database
 * work stays in the entity classes. The class has no fields, so calls share no state and may come
 * in any order. Only GetMessageIdFromMobileInfoPost runs its own query, through
 * MainSystem.Context.Databases.System.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;


namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets a caller in another application domain reach this
    /// object through a proxy rather than a copy. The class keeps no state of its own, so each call
    /// behaves the same wherever it runs.
    /// </summary>
    [Serializable]
    public class MobileInfoHelper : MarshalByRefObject
    {
        #region Telekom MobileInfo

        #region MobileInfo
        /// <summary>
        /// Create runs on the caller's own object and that same object is returned. For
        /// TcellMobileInfo this means the caller sees the InfoId written back from the procedure's
        /// output parameter and the UTC CreateDate stamped by Create.
        /// </summary>
        public TcellMobileInfo MobileInfo_Create(TcellMobileInfo mobileInfo)
        {
            mobileInfo.Create();

            return mobileInfo;
        }

        /// <summary>
        /// A fresh instance is filled by Read. If no row matches infoId, the object still comes
        /// back, holding infoId and default values, and never null.
        /// </summary>
        public TcellMobileInfo MobileInfo_Read(int infoId)
        {
            TcellMobileInfo _mobileInfo = new TcellMobileInfo();

            _mobileInfo.Read(infoId);

            return _mobileInfo;
        }

        /// <summary>
        /// Returns whatever count TcellMobileInfo.Update reports, not the entity itself.
        /// </summary>
        public int MobileInfo_Update(TcellMobileInfo mobileInfo)
        {
            return mobileInfo.Update();
        }

        public List<TcellMobileInfo> MobileInfo_GetListByUser(int UserId)
        {
            TcellMobileInfo _mobileInfo = new TcellMobileInfo();

            return _mobileInfo.GetListByUser(UserId);
        }

        /// <summary>
        /// TotalCount is filled inside GetListByUser_Pageable by a separate count query, while the
        /// returned table holds only the requested page. The zero assigned first is overwritten by
        /// that call.
        /// </summary>
        public DataTable MobileInfo_GetListByUser_Pageable(int UserId, DateTime _startDate, DateTime _endDate, int PageIndex, int PageSize, out int TotalCount)
        {
            TcellMobileInfo _mobileInfo = new TcellMobileInfo();
            TotalCount = 0;
            
            return _mobileInfo.GetListByUser_Pageable(UserId, _startDate, _endDate, PageIndex, PageSize, out TotalCount);
        }

        /// <summary>
        /// Templates come from a procedure that takes no parameters, so the result does not depend
        /// on any user.
        /// </summary>
        public List<TcellMobileInfo> MobileInfo_GetTemplateList()
        {
            TcellMobileInfo _mobileInfo = new TcellMobileInfo();

            return _mobileInfo.GetTemplateList();
        }

        #endregion

        #region TcellMobileInfoPage
        /// <summary>
        /// As with the other Create wrappers, the caller's instance is returned after its Create
        /// call, so anything that call sets on it reaches the caller.
        /// </summary>
        public TcellMobileInfoPage MobileInfoPage_Create(TcellMobileInfoPage mobileInfoPage)
        {
            mobileInfoPage.Create();

            return mobileInfoPage;
        }

        public TcellMobileInfoPage MobileInfoPage_Read(int infoId)
        {
            TcellMobileInfoPage _mobileInfoPage = new TcellMobileInfoPage();

            _mobileInfoPage.Read(infoId);

            return _mobileInfoPage;
        }

        public int MobileInfoPage_Update(TcellMobileInfoPage mobileInfoPage)
        {
            return mobileInfoPage.Update();
        }

        /// <summary>
        /// Delete and DeleteAllItems below both take only a page id and return the entity's int
        /// result. The new instance exists only so its instance method can be called.
        /// </summary>
        public int MobileInfoPage_Delete(int pageId)
        {
            TcellMobileInfoPage _mobileInfoPage = new TcellMobileInfoPage();

            return _mobileInfoPage.Delete(pageId);
        }

        public int MobileInfoPage_DeleteAllItems(int pageId)
        {
            TcellMobileInfoPage _mobileInfoPage = new TcellMobileInfoPage();

            return _mobileInfoPage.DeleteAllItems(pageId);
        }

        public List<TcellMobileInfoPage> MobileInfoPage_GetListByInfoId(int infoId)
        {
            TcellMobileInfoPage _mobileInfoPage = new TcellMobileInfoPage();

            return _mobileInfoPage.GetListByInfoId(infoId);
        }
        #endregion

        #region TcellMobileInfoPageItem
        public TcellMobileInfoPageItem MobileInfoPageItem_Create(TcellMobileInfoPageItem mobileInfoPageItem)
        {
            mobileInfoPageItem.Create();

            return mobileInfoPageItem;
        }

        public TcellMobileInfoPageItem MobileInfoPageItem_Read(int pageItemId)
        {
            TcellMobileInfoPageItem _mobileInfoPageItem = new TcellMobileInfoPageItem();

            _mobileInfoPageItem.Read(pageItemId);

            return _mobileInfoPageItem;
        }

        /// <summary>
        /// Same shape as MobileInfoPageItem_Read, but the fresh item is filled by ReadResultCount
        /// instead of Read.
        /// </summary>
        public TcellMobileInfoPageItem MobileInfoPageItem_ReadResultCount(int pageItemId)
        {
            TcellMobileInfoPageItem _mobileInfoPageItem = new TcellMobileInfoPageItem();

            _mobileInfoPageItem.ReadResultCount(pageItemId);

            return _mobileInfoPageItem;
        }

        /// <summary>
        /// Unlike the other Update wrappers, this one drops the result of Update and returns the
        /// caller's item instead.
        /// </summary>
        public TcellMobileInfoPageItem MobileInfoPageItem_Update(TcellMobileInfoPageItem mobileInfoPageItem)
        {
            mobileInfoPageItem.Update();

            return mobileInfoPageItem;
        }

        public int MobileInfoPageItem_Delete(int pageItemId)
        {
            TcellMobileInfoPageItem _mobileInfoPageItem = new TcellMobileInfoPageItem();

            return _mobileInfoPageItem.Delete(pageItemId);
        }

        public List<TcellMobileInfoPageItem> MobileInfoPageItem_GetListByPageId(int pageId)
        {
            TcellMobileInfoPageItem _mobileInfoPageItem = new TcellMobileInfoPageItem();

            return _mobileInfoPageItem.GetListByPageId(pageId);
        }
        #endregion

        #region TcellMobileInfoPost
        public TcellMobileInfoPost MobileInfoPost_Create(TcellMobileInfoPost mobileInfoPost)
        {
            mobileInfoPost.Create();

            return mobileInfoPost;
        }

        /// <summary>
        /// groupId is passed only to CreateForGroup. The post itself comes back as passed in, with
        /// whatever that call sets on it.
        /// </summary>
        public TcellMobileInfoPost MobileInfoPost_CreateForGroup(TcellMobileInfoPost mobileInfoPost, int groupId)
        {
            mobileInfoPost.CreateForGroup(groupId);

            return mobileInfoPost;
        }

        public TcellMobileInfoPost MobileInfoPost_Read(int postId)
        {
            TcellMobileInfoPost _mobileInfoPost = new TcellMobileInfoPost();

            _mobileInfoPost.Read(postId);

            return _mobileInfoPost;
        }

        public int MobileInfoPost_Update(TcellMobileInfoPost mobileInfoPost)
        {
            return mobileInfoPost.Update();
        }

        /// <summary>
        /// Identifies the post by infoId together with msisdn rather than by a post id, and returns
        /// the entity's int result.
        /// </summary>
        public int MobileInfoPost_UpdatePostDate(int infoId, string msisdn, DateTime postDate)
        {
            TcellMobileInfoPost _mobileInfoPost = new TcellMobileInfoPost();

            return _mobileInfoPost.UpdatePostDate(infoId, msisdn, postDate);
        }

        public List<TcellMobileInfoPost> MobileInfoPost_GetListByInfoId(int infoId)
        {
            TcellMobileInfoPost _mobileInfoPost = new TcellMobileInfoPost();

            return _mobileInfoPost.GetListByInfoId(infoId);
        }
        #endregion

        #region TcellMobileInfoPostItem
        public TcellMobileInfoPostItem MobileInfoPostItem_Create(TcellMobileInfoPostItem mobileInfoPostItem)
        {
            mobileInfoPostItem.Create();

            return mobileInfoPostItem;
        }

        public TcellMobileInfoPostItem MobileInfoPostItem_Read(int postItemId)
        {
            TcellMobileInfoPostItem _mobileInfoPostItem = new TcellMobileInfoPostItem();

            _mobileInfoPostItem.Read(postItemId);

            return _mobileInfoPostItem;
        }

        public int MobileInfoPostItem_Update(TcellMobileInfoPostItem mobileInfoPostItem)
        {
            return mobileInfoPostItem.Update();
        }

        /// <summary>
        /// Only the item itself comes back to the caller. Nothing Upsert reports is passed on.
        /// </summary>
        public TcellMobileInfoPostItem MobileInfoPostItem_Upsert(TcellMobileInfoPostItem mobileInfoPostItem)
        {
            mobileInfoPostItem.Upsert();

            return mobileInfoPostItem;
        }

        public List<TcellMobileInfoPostItem> MobileInfoPostItem_GetListByPageItemId(int pageItemId)
        {
            TcellMobileInfoPostItem _mobileInfoPostItem = new TcellMobileInfoPostItem();

            return _mobileInfoPostItem.GetListByPageItemId(pageItemId);
        }

        /// <summary>
        /// This overload narrows the lookup to one msisdn and returns a single item rather than a
        /// list, although it shares its name with the list method above.
        /// </summary>
        public TcellMobileInfoPostItem MobileInfoPostItem_GetListByPageItemId(int pageItemId, string Msisdn)
        {
            TcellMobileInfoPostItem _mobileInfoPostItem = new TcellMobileInfoPostItem();

            return _mobileInfoPostItem.GetListByPageItemId(pageItemId, Msisdn);
        }
        #endregion

        #region TcellMobileInfoResult
        public TcellMobileInfoResult MobileInfoResult_Read(int infoId)
        {
            TcellMobileInfoResult _mobileInfoResult = new TcellMobileInfoResult();

            _mobileInfoResult.Read(infoId);

            return _mobileInfoResult;
        }

        /// <summary>
        /// This overload narrows the result lookup by messageId as well as infoId.
        /// </summary>
        public TcellMobileInfoResult MobileInfoResult_Read(int infoId, int messageId)
        {
            TcellMobileInfoResult _mobileInfoResult = new TcellMobileInfoResult();

            _mobileInfoResult.Read(infoId, messageId);

            return _mobileInfoResult;
        }
        #endregion
        #endregion


        /// <summary>
        /// Reads MessageId from TcellMobileInfoPost for the given InfoId with a parameterised text
        /// query. The scalar is unboxed straight to int, so it must be a non-null SQL int.
        /// </summary>
        public int GetMessageIdFromMobileInfoPost(int infoId)
        {
            string sqlStr = @"Select MessageId From TcellMobileInfoPost where InfoId=@InfoId";
            int returnVal = (int)MainSystem.Context.Databases.System.ExecuteScalar(sqlStr, CommandType.Text, new SqlParameter("@InfoId", infoId));
            return returnVal;

        }

        /// <summary>
        /// Each of the five answer methods from here on builds an empty TCellMobileInfoAnswers and
        /// calls one loader on it: radio select here, then rating, multi select, free text and
        /// demography. All take a page id and return one object per answer row.
        /// </summary>
        public List<TCellMobileInfoAnswers> GetAnswersFromContentOnlyOneSelect(int PageId)
        {
            TCellMobileInfoAnswers _onlyOneAnswer = new TCellMobileInfoAnswers();
            return _onlyOneAnswer.GetOnlyOneSelectAnswers(PageId);

        }

        public List<TCellMobileInfoAnswers> GetAnswersFromContent_Rating(int pageId)
        {
            TCellMobileInfoAnswers _onlyOneAnswer = new TCellMobileInfoAnswers();
            return _onlyOneAnswer.GetRatingAnswer(pageId);

        }
        public List<TCellMobileInfoAnswers> GetAnswersFromContentOnlyMultiSelect(int pageId)
        {
            TCellMobileInfoAnswers _onlyOneAnswer = new TCellMobileInfoAnswers();
            return _onlyOneAnswer.GetMultiSelectAnswer(pageId);

        }
        public List<TCellMobileInfoAnswers> GetAnswersFromContentText(int pageId)
        {
            TCellMobileInfoAnswers _onlyOneAnswer = new TCellMobileInfoAnswers();
            return _onlyOneAnswer.GetTextAnswer(pageId);

        }
        public List<TCellMobileInfoAnswers> GetAnswersFromContentDemography(int pageId)
        {
            TCellMobileInfoAnswers _onlyOneAnswer = new TCellMobileInfoAnswers();
            return _onlyOneAnswer.GetDemographyAnswer(pageId);

        }

        /// <summary>
        /// The two chart methods work the same way on TCellMobileInfoAnswersForCharts and return
        /// Content and ItemCount pairs. The first uses the general chart procedure, the second the
        /// ratings chart procedure.
        /// </summary>
        public List<TCellMobileInfoAnswersForCharts> GetAnswersChart(int pageId)
        {
            TCellMobileInfoAnswersForCharts _listOfAnswers = new TCellMobileInfoAnswersForCharts();
            return _listOfAnswers.GetAnswerFromChart(pageId);
        }

        public List<TCellMobileInfoAnswersForCharts> GetAnswersRatingChart(int pageId)
        {
            TCellMobileInfoAnswersForCharts _listOfAnswers = new TCellMobileInfoAnswersForCharts();
            return _listOfAnswers.GetAnswerFromRatingChart(pageId);

        }
    }
}
