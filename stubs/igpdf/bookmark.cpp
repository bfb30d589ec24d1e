// bookmark.cpp - outline (CPDBookmark_*), action (CPDAction_*) and destination entry points
// of the stand-in for IGPDF19nu.dll, the vendor's native PDF engine; the work is handed to qpdf.
// A bookmark is an outline item dictionary (always indirect), the root is the catalog's /Outlines.
#include "igpdf.h"
#include <qpdf/QPDFNameTreeObjectHelper.hh>
#include <cmath>
#include <set>

typedef QPDFObjectHandle OH;
typedef std::set<QPDFObjGen> Seen;

static BookmarkHandle* bmh(void* b) { return (BookmarkHandle*)b; }
static ActionHandle* acth(void* a) { return (ActionHandle*)a; }

static OH outlines(const DocPtr& doc) { return doc->qpdf->getRoot().getKey("/Outlines"); }

// False when an indirect object was met before (guards against cycles in broken files).
static bool first_visit(Seen& seen, OH o) { return !o.isIndirect() || seen.insert(o.getObjGen()).second; }

static bool is_root(const DocPtr& doc, OH it)
{
	OH o = outlines(doc);
	return it.isIndirect() && o.isIndirect() && it.getObjGen() == o.getObjGen();
}

// A root handle made while the document had no outlines has an uninitialized item.
static bool root_handle(BookmarkHandle* h) { return !h->item.isInitialized() || is_root(h->doc, h->item); }

// Setters change only a real item, never the outline root.
static bool editable(BookmarkHandle* h, OH it) { return it.isDictionary() && !root_handle(h); }

// The handle's dictionary (null if none); a root handle picks up /Outlines made since, or
// creates it when create is set.
static OH item(BookmarkHandle* h, bool create = false)
{
	if (!h || !h->doc || !h->doc->qpdf) return OH::newNull();
	if (!h->item.isInitialized()) {
		OH o = outlines(h->doc);
		if (!o.isDictionary() && create) {
			o = h->doc->qpdf->makeIndirectObject(OH::parse("<< /Type /Outlines /Count 0 >>"));
			h->doc->qpdf->getRoot().replaceKey("/Outlines", o);
			ig_touch(h->doc);
		}
		if (o.isDictionary()) h->item = o;
	}
	return h->item.isInitialized() && h->item.isDictionary() ? h->item : OH::newNull();
}

static void* wrap(const DocPtr& doc, OH o) { return o.isDictionary() ? new BookmarkHandle{doc, o} : nullptr; }

static std::vector<OH> kids(OH it)
{
	std::vector<OH> v;
	Seen seen;
	if (it.isDictionary())
		for (OH c = it.getKey("/First"); c.isDictionary() && first_visit(seen, c); c = c.getKey("/Next"))
			v.push_back(c);
	return v;
}

static bool is_open(OH it) { OH c = it.getKey("/Count"); return c.isInteger() && c.getIntValue() >= 0; }

static bool linked(OH it) { return it.getKey("/Parent").isDictionary(); }

static std::string title_of(OH it)
{
	OH t = it.isDictionary() ? it.getKey("/Title") : OH::newNull();
	return t.isString() ? t.getUTF8Value() : "";
}

// Rewrites /Count below it and returns the number of items visible when it is open.
// A leaf keeps /Count 0 as "open" mark (so children added later show), no /Count when closed.
static int fix(OH it, bool root, Seen& seen)
{
	int n = 0;
	for (OH& c : kids(it))
		if (first_visit(seen, c)) {
			int k = fix(c, false, seen);
			n += 1 + (is_open(c) ? k : 0);
		}
	if (root || n) it.replaceKey("/Count", OH::newInteger(root || is_open(it) ? n : -n));
	else if (is_open(it)) it.replaceKey("/Count", OH::newInteger(0));
	else it.removeKey("/Count");
	return n;
}

// Recomputes the counts of the whole tree it belongs to; marks the document edited.
static void recount(const DocPtr& doc, OH it)
{
	Seen seen;
	while (linked(it) && first_visit(seen, it)) it = it.getKey("/Parent");
	seen.clear();
	fix(it, is_root(doc, it), seen);
	ig_touch(doc);
}

static void set_or_remove(OH d, const char* key, OH v)
{
	if (v.isDictionary()) d.replaceKey(key, v);
	else d.removeKey(key);
}

// Links the unlinked it into parent between prev and next (either may be null).
static void link(OH parent, OH it, OH prev, OH next)
{
	it.replaceKey("/Parent", parent);
	set_or_remove(it, "/Prev", prev);
	set_or_remove(it, "/Next", next);
	if (prev.isDictionary()) prev.replaceKey("/Next", it);
	else parent.replaceKey("/First", it);
	if (next.isDictionary()) next.replaceKey("/Prev", it);
	else parent.replaceKey("/Last", it);
}

static OH last_kid(OH it)
{
	std::vector<OH> k = kids(it);
	return k.empty() ? OH::newNull() : k.back();
}

static void unlink(OH it)
{
	OH p = it.getKey("/Parent"), prev = it.getKey("/Prev"), next = it.getKey("/Next");
	if (prev.isDictionary()) set_or_remove(prev, "/Next", next);
	else if (p.isDictionary()) set_or_remove(p, "/First", next);
	if (next.isDictionary()) set_or_remove(next, "/Prev", prev);
	else if (p.isDictionary()) set_or_remove(p, "/Last", prev);
	it.removeKey("/Parent");
	it.removeKey("/Prev");
	it.removeKey("/Next");
}

// Turns the items of a subtree into null objects: handles on them see nothing any more.
static void destroy(QPDF& q, OH it, Seen& seen)
{
	for (OH& c : kids(it))
		if (first_visit(seen, c)) destroy(q, c, seen);
	if (it.isIndirect()) q.replaceObject(it.getObjGen(), OH::newNull());
}

static OH new_item(QPDF& q, const char* title)
{
	OH d = OH::newDictionary();
	d.replaceKey("/Title", OH::newUnicodeString(title ? title : ""));
	return q.makeIndirectObject(d);
}

// A value of the document from (NULL: no document) made usable in q: direct values are copied,
// indirect ones shared, and values of another document copied with copyForeignObject.
static OH import(QPDF& q, QPDF* from, OH v)
{
	if (!from || from == &q) return v.isIndirect() ? v : v.shallowCopy();
	if (v.isIndirect()) return q.copyForeignObject(v);
	return q.copyForeignObject(from->makeIndirectObject(v.shallowCopy())).shallowCopy();
}

static OH copy_item(QPDF& q, QPDF* from, OH src, Seen& seen)
{
	static const std::set<std::string> links = {"/Parent", "/First", "/Last", "/Next", "/Prev", "/Count"};
	OH d = OH::newDictionary();
	for (const std::string& k : src.getKeys())
		if (!links.count(k)) d.replaceKey(k, import(q, from, src.getKey(k)));
	if (is_open(src)) d.replaceKey("/Count", OH::newInteger(0));
	OH it = q.makeIndirectObject(d), prev = OH::newNull();
	for (OH& c : kids(src))
		if (first_visit(seen, c)) {
			OH n = copy_item(q, from, c, seen);
			link(it, n, prev, OH::newNull());
			prev = n;
		}
	return it;
}

// The item of toAdd when it may be linked next to/under anchor: same document, not the root,
// unlinked, and not anchor or one of its ancestors.
static OH addable(BookmarkHandle* h, void* toAdd, OH anchor)
{
	BookmarkHandle* a = bmh(toAdd);
	OH it = item(a);
	if (!a || a->doc != h->doc || !it.isDictionary() || root_handle(a) || linked(it)) {
		ig_set_error(-1, "bookmark is not an unlinked bookmark of this document");
		return OH::newNull();
	}
	Seen seen;
	for (OH x = anchor; x.isDictionary() && first_visit(seen, x); x = x.getKey("/Parent"))
		if (x.isIndirect() && x.getObjGen() == it.getObjGen()) {
			ig_set_error(-1, "a bookmark cannot be added inside its own subtree");
			return OH::newNull();
		}
	return it;
}

static int total(OH it, Seen& seen)
{
	int n = 0;
	for (OH& c : kids(it))
		if (first_visit(seen, c)) n += 1 + total(c, seen);
	return n;
}

// Pre-order search below it; depth = levels left (negative: all).
static OH find(OH it, const std::string& title, int depth, Seen& seen)
{
	if (depth == 0) return OH::newNull();
	for (OH& c : kids(it)) {
		if (!first_visit(seen, c)) continue;
		if (title_of(c) == title) return c;
		OH f = find(c, title, depth < 0 ? depth : depth - 1, seen);
		if (f.isDictionary()) return f;
	}
	return OH::newNull();
}

IG_EXPORT void* CPDBookmark_GetRoot(void* doc)
{
	IG_LOCK;
	DocHandle* d = (DocHandle*)doc;
	if (!d || !d->doc || !d->doc->qpdf) return nullptr;
	IG_TRY {
		OH o = outlines(d->doc);
		if (o.isDictionary() && !o.isIndirect()) {
			o = d->doc->qpdf->makeIndirectObject(o);
			d->doc->qpdf->getRoot().replaceKey("/Outlines", o);
			ig_touch(d->doc);
		}
		return new BookmarkHandle{d->doc, o.isDictionary() ? o : OH()};
	} IG_CATCH(nullptr)
}

IG_EXPORT int CPDBookmark_GetCount(void* bm)
{
	IG_LOCK;
	IG_TRY { Seen seen; return total(item(bmh(bm)), seen); } IG_CATCH(0)
}

IG_EXPORT int CPDBookmark_GetFlags(void* bm)
{
	IG_LOCK;
	IG_TRY {
		OH it = item(bmh(bm));
		OH f = it.isDictionary() ? it.getKey("/F") : it;
		return f.isInteger() ? f.getIntValueAsInt() : 0;
	} IG_CATCH(0)
}

IG_EXPORT void CPDBookmark_SetFlags(void* bm, int flags)
{
	IG_LOCK;
	IG_TRY {
		OH it = item(bmh(bm));
		if (!editable(bmh(bm), it)) return;
		it.replaceKey("/F", OH::newInteger(flags));
		ig_touch(bmh(bm)->doc);
	} IG_CATCH_VOID
}

IG_EXPORT int CPDBookmark_GetIndent(void* bm)
{
	IG_LOCK;
	IG_TRY {
		int d = 0;
		Seen seen;
		for (OH x = item(bmh(bm)); x.isDictionary() && linked(x) && first_visit(seen, x); x = x.getKey("/Parent")) d++;
		return d;
	} IG_CATCH(0)
}

IG_EXPORT int CPDBookmark_GetTitle(void* bm, char* buf, int bufSize)
{
	IG_LOCK;
	IG_TRY { return ig_out_string(title_of(item(bmh(bm))), buf, bufSize); } IG_CATCH(0)
}

IG_EXPORT void CPDBookmark_SetTitle(void* bm, const char* title, int len)
{
	IG_LOCK;
	IG_TRY {
		OH it = item(bmh(bm));
		if (!editable(bmh(bm), it)) return;
		it.replaceKey("/Title", OH::newUnicodeString(title ? std::string(title, len) : ""));
		ig_touch(bmh(bm)->doc);
	} IG_CATCH_VOID
}

IG_EXPORT int CPDBookmark_HasChildren(void* bm)
{
	IG_LOCK;
	IG_TRY { OH it = item(bmh(bm)); return it.isDictionary() && it.getKey("/First").isDictionary(); } IG_CATCH(0)
}

IG_EXPORT int CPDBookmark_IsOpen(void* bm)
{
	IG_LOCK;
	if (!bm || !bmh(bm)->doc) return 0;
	IG_TRY {
		OH it = item(bmh(bm));
		return root_handle(bmh(bm)) || (it.isDictionary() && is_open(it));
	} IG_CATCH(0)
}

IG_EXPORT void CPDBookmark_SetOpen(void* bm, int open)
{
	IG_LOCK;
	IG_TRY {
		OH it = item(bmh(bm));
		if (!editable(bmh(bm), it)) return;
		it.replaceKey("/Count", OH::newInteger(open ? 0 : -1));
		recount(bmh(bm)->doc, it);
	} IG_CATCH_VOID
}

IG_EXPORT void CPDBookmark_Delete(void* bm)
{
	IG_LOCK;
	delete bmh(bm);
}

IG_EXPORT void CPDBookmark_AddChild(void* bm, void* child)
{
	IG_LOCK;
	IG_TRY {
		OH p = item(bmh(bm), true);
		if (!p.isDictionary()) return;
		OH it = addable(bmh(bm), child, p);
		if (!it.isDictionary()) return;
		link(p, it, last_kid(p), OH::newNull());
		recount(bmh(bm)->doc, p);
	} IG_CATCH_VOID
}

IG_EXPORT void* CPDBookmark_AddNewChild(void* bm, const char* title)
{
	IG_LOCK;
	IG_TRY {
		OH p = item(bmh(bm), true);
		if (!p.isDictionary()) return nullptr;
		OH it = new_item(*bmh(bm)->doc->qpdf, title);
		link(p, it, last_kid(p), OH::newNull());
		recount(bmh(bm)->doc, p);
		return wrap(bmh(bm)->doc, it);
	} IG_CATCH(nullptr)
}

IG_EXPORT void* CPDBookmark_AddNewSibling(void* bm, const char* title)
{
	IG_LOCK;
	IG_TRY {
		OH at = item(bmh(bm));
		if (!at.isDictionary() || !linked(at)) return nullptr;
		OH it = new_item(*bmh(bm)->doc->qpdf, title);
		link(at.getKey("/Parent"), it, at, at.getKey("/Next"));
		recount(bmh(bm)->doc, at);
		return wrap(bmh(bm)->doc, it);
	} IG_CATCH(nullptr)
}

IG_EXPORT void CPDBookmark_AddNext(void* bm, void* toAdd)
{
	IG_LOCK;
	IG_TRY {
		OH at = item(bmh(bm));
		if (!at.isDictionary() || !linked(at)) return;
		OH it = addable(bmh(bm), toAdd, at);
		if (!it.isDictionary()) return;
		link(at.getKey("/Parent"), it, at, at.getKey("/Next"));
		recount(bmh(bm)->doc, at);
	} IG_CATCH_VOID
}

IG_EXPORT void CPDBookmark_AddPrev(void* bm, void* toAdd)
{
	IG_LOCK;
	IG_TRY {
		OH at = item(bmh(bm));
		if (!at.isDictionary() || !linked(at)) return;
		OH it = addable(bmh(bm), toAdd, at);
		if (!it.isDictionary()) return;
		link(at.getKey("/Parent"), it, at.getKey("/Prev"), at);
		recount(bmh(bm)->doc, at);
	} IG_CATCH_VOID
}

IG_EXPORT void CPDBookmark_AddSubtree(void* bm, void* subtree, const char* sourceTitle)
{
	IG_LOCK;
	if (!subtree) return;
	IG_TRY {
		OH dst = item(bmh(bm), true);
		if (!dst.isDictionary()) return;
		QPDF& q = *bmh(bm)->doc->qpdf;
		BookmarkHandle* s = bmh(subtree);
		QPDF* from = s->doc ? s->doc->qpdf.get() : nullptr;
		std::vector<OH> copies;
		Seen seen;
		for (OH& c : kids(item(s)))	// copy first: the subtree may lie below bm
			copies.push_back(copy_item(q, from, c, seen));
		seen.clear();
		for (OH& c : kids(dst))
			if (first_visit(seen, c)) destroy(q, c, seen);
		dst.removeKey("/First");
		dst.removeKey("/Last");
		OH under = dst, prev = OH::newNull();
		if (sourceTitle) {
			under = new_item(q, sourceTitle);
			link(dst, under, prev, prev);
		}
		for (OH& c : copies) {
			link(under, c, prev, OH::newNull());
			prev = c;
		}
		recount(bmh(bm)->doc, dst);
	} IG_CATCH_VOID
}

IG_EXPORT void CPDBookmark_Remove(void* bm)
{
	IG_LOCK;
	IG_TRY {
		OH it = item(bmh(bm));
		if (!editable(bmh(bm), it)) return;
		OH p = it.getKey("/Parent");
		unlink(it);
		if (p.isDictionary()) recount(bmh(bm)->doc, p);
		Seen seen;
		destroy(*bmh(bm)->doc->qpdf, it, seen);
		ig_touch(bmh(bm)->doc);
	} IG_CATCH_VOID
}

IG_EXPORT void CPDBookmark_Unlink(void* bm)
{
	IG_LOCK;
	IG_TRY {
		OH it = item(bmh(bm));
		if (!it.isDictionary() || !linked(it)) return;
		OH p = it.getKey("/Parent");
		unlink(it);
		recount(bmh(bm)->doc, p);
	} IG_CATCH_VOID
}

IG_EXPORT void* CPDBookmark_GetAction(void* bm)
{
	IG_LOCK;
	IG_TRY {
		OH it = item(bmh(bm));
		if (!it.isDictionary()) return nullptr;
		OH a = it.getKey("/A");
		if (a.isDictionary()) return new ActionHandle{bmh(bm)->doc, a};
		OH d = it.getKey("/Dest");
		if (d.isNull()) return nullptr;
		OH g = OH::newDictionary();
		g.replaceKey("/S", OH::newName("/GoTo"));
		g.replaceKey("/D", d);
		return new ActionHandle{bmh(bm)->doc, g};
	} IG_CATCH(nullptr)
}

IG_EXPORT void CPDBookmark_SetAction(void* bm, void* act)
{
	IG_LOCK;
	if (!act) return;
	IG_TRY {
		OH it = item(bmh(bm));
		ActionHandle* a = acth(act);
		if (!editable(bmh(bm), it) || !a->dict.isDictionary()) return;
		QPDF& q = *bmh(bm)->doc->qpdf;
		QPDF* from = a->doc ? a->doc->qpdf.get() : nullptr;
		OH d = a->dict;
		if (from && from != &q) d = import(q, from, d);
		if (!d.isIndirect()) {
			d = q.makeIndirectObject(d);
			if (!from || from == &q) a->dict = d;
		}
		it.replaceKey("/A", d);
		it.removeKey("/Dest");
		ig_touch(bmh(bm)->doc);
	} IG_CATCH_VOID
}

IG_EXPORT void CPDBookmark_RemoveAction(void* bm)
{
	IG_LOCK;
	IG_TRY {
		OH it = item(bmh(bm));
		if (!it.isDictionary()) return;
		it.removeKey("/A");
		it.removeKey("/Dest");
		ig_touch(bmh(bm)->doc);
	} IG_CATCH_VOID
}

IG_EXPORT int CPDBookmark_GetColor(void* bm, IGDeviceNBasic* c)
{
	IG_LOCK;
	if (!c) return 0;
	IG_TRY {
		OH it = item(bmh(bm));
		OH col = it.isDictionary() ? it.getKey("/C") : it;
		if (!col.isArray() || col.getArrayNItems() < 3) return 0;
		double v[3];
		for (int i = 0; i < 3; i++) {
			OH x = col.getArrayItem(i);
			if (!x.isNumber()) return 0;
			v[i] = x.getNumericValue();
		}
		c->space = 2;
		for (int i = 0; i < 3; i++) c->value[i] = (int32_t)std::lround((v[i] < 0 ? 0 : v[i] > 1 ? 1 : v[i]) * 255);
		c->value[3] = 0;
		return 1;
	} IG_CATCH(0)
}

// space 1 = GRAY, 2 = RGB (0, unset, is taken as RGB), 3 = CMYK (made RGB).
IG_EXPORT void CPDBookmark_SetColor(void* bm, const IGDeviceNBasic* c)
{
	IG_LOCK;
	if (!c) return;
	IG_TRY {
		OH it = item(bmh(bm));
		if (!editable(bmh(bm), it)) return;
		double v[4], rgb[3];
		for (int i = 0; i < 4; i++) v[i] = c->value[i] < 0 ? 0 : c->value[i] > 255 ? 255 : c->value[i];
		for (int i = 0; i < 3; i++)
			rgb[i] = c->space == 1 ? v[0] : c->space == 3 ? (255 - v[i]) * (255 - v[3]) / 255 : v[i];
		OH a = OH::newArray();
		for (int i = 0; i < 3; i++) a.appendItem(OH::newReal(rgb[i] / 255, 4));
		it.replaceKey("/C", a);
		ig_touch(bmh(bm)->doc);
	} IG_CATCH_VOID
}

IG_EXPORT void* CPDBookmark_GetByTitle(void* bm, const char* title, int len, int maxDepth)
{
	IG_LOCK;
	if (!title) return nullptr;
	IG_TRY {
		Seen seen;
		return wrap(bmh(bm) ? bmh(bm)->doc : DocPtr(), find(item(bmh(bm)), std::string(title, len), maxDepth, seen));
	} IG_CATCH(nullptr)
}

static void* related(void* bm, const char* key)
{
	IG_LOCK;
	IG_TRY {
		OH it = item(bmh(bm));
		return it.isDictionary() ? wrap(bmh(bm)->doc, it.getKey(key)) : nullptr;
	} IG_CATCH(nullptr)
}

IG_EXPORT void* CPDBookmark_GetFirstChild(void* bm) { return related(bm, "/First"); }
IG_EXPORT void* CPDBookmark_GetLastChild(void* bm) { return related(bm, "/Last"); }
IG_EXPORT void* CPDBookmark_GetNext(void* bm) { return related(bm, "/Next"); }
IG_EXPORT void* CPDBookmark_GetParent(void* bm) { return related(bm, "/Parent"); }
IG_EXPORT void* CPDBookmark_GetPrev(void* bm) { return related(bm, "/Prev"); }

IG_EXPORT void* CPDAction_GetType(void* act)
{
	IG_LOCK;
	if (!act) return nullptr;
	IG_TRY {
		OH& d = acth(act)->dict;
		OH s = d.isDictionary() ? d.getKey("/S") : d;
		return s.isName() ? ig_atom(s.getName().substr(1)) : nullptr;
	} IG_CATCH(nullptr)
}

IG_EXPORT void CPDAction_Delete(void* act)
{
	IG_LOCK;
	delete acth(act);
}

IG_EXPORT void* CPDAction_GetDict(void* act)
{
	IG_LOCK;
	if (!act || !acth(act)->dict.isDictionary()) return nullptr;
	IG_TRY { return ig_cos(acth(act)->doc, acth(act)->dict); } IG_CATCH(nullptr)
}

// A named destination: catalog /Dests (PDF 1.1) or the /Names /Dests name tree.
static OH named_dest(const DocPtr& doc, OH name)
{
	std::string key = name.isName() ? name.getName().substr(1) : name.getUTF8Value();
	OH cat = doc->qpdf->getRoot(), dests = cat.getKey("/Dests"), names = cat.getKey("/Names");
	if (dests.isDictionary() && dests.hasKey("/" + key)) return dests.getKey("/" + key);
	OH r = OH::newNull();
	if (names.isDictionary() && names.getKey("/Dests").isDictionary())
		QPDFNameTreeObjectHelper(names.getKey("/Dests"), *doc->qpdf).findObject(key, r);
	return r;
}

IG_EXPORT void* CPDAction_GetDest(void* act)
{
	IG_LOCK;
	if (!act) return nullptr;
	IG_TRY {
		ActionHandle* a = acth(act);
		if (!a->dict.isDictionary() || !(a->dict.getKey("/S").isName() && a->dict.getKey("/S").getName() == "/GoTo")) return nullptr;
		OH d = a->dict.getKey("/D");
		if ((d.isName() || d.isString()) && a->doc && a->doc->qpdf) d = named_dest(a->doc, d);
		if (d.isDictionary()) d = d.getKey("/D");
		return d.isArray() ? new DestHandle{a->doc, d} : nullptr;
	} IG_CATCH(nullptr)
}

IG_EXPORT int CPDAction_GetFileSpec(void* act, char* buf, int bufSize)
{
	IG_LOCK;
	IG_TRY {
		OH d = act ? acth(act)->dict : OH::newNull();
		OH f = d.isDictionary() ? d.getKey("/F") : d;
		if (f.isDictionary()) f = f.getKey("/UF").isString() ? f.getKey("/UF") : f.getKey("/F");
		return ig_out_string(f.isString() ? f.getUTF8Value() : "", buf, bufSize);
	} IG_CATCH(0)
}

IG_EXPORT void CPDDestination_Delete(void* dest)
{
	IG_LOCK;
	delete (DestHandle*)dest;
}
