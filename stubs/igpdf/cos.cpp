// cos.cpp - COS object entry points (CCos*) of the stand-in for IGPDF19nu.dll, the vendor's
// native PDF engine; the work is handed to qpdf's QPDFObjectHandle.
#include "igpdf.h"
#include <qpdf/QUtil.hh>
#include <cstring>

static CosHandle* cos(void* o) { return (CosHandle*)o; }

// The PDF key of an atom ("/Name"); empty for no atom.
static std::string key_of(void* atom)
{
	std::string t = (atom && atom != (void*)-1) ? ig_atom_text(atom) : "";
	return t.empty() ? t : "/" + t;
}

// A value to be put into c: made indirect on request, copied when it lives in another document.
static QPDFObjectHandle value_for(CosHandle* c, QPDFObjectHandle v, bool indirect)
{
	QPDF* q = c->doc ? c->doc->qpdf.get() : nullptr;
	if (q && v.isIndirect() && v.getOwningQPDF() != q)
		return q->copyForeignObject(v);
	if (q && indirect && !v.isIndirect())
		return q->makeIndirectObject(v);
	return v;
}

static void touch(CosHandle* c) { if (c->doc) ig_touch(c->doc); }

// SET at pos: replace when pos < length, else pad with nulls and append.
static void array_set(CosHandle* a, int pos, QPDFObjectHandle v)
{
	if (pos < 0 || !a->obj.isArray()) return;
	int n = a->obj.getArrayNItems();
	if (pos < n)
		a->obj.setArrayItem(pos, v);
	else {
		for (; n < pos; n++) a->obj.appendItem(QPDFObjectHandle::newNull());
		a->obj.appendItem(v);
	}
	touch(a);
}

static void dict_set(CosHandle* d, void* key, QPDFObjectHandle v)
{
	std::string k = key_of(key);
	if (k.empty() || !d->obj.isDictionary()) return;
	d->obj.replaceKey(k, v);
	touch(d);
}

// A real keeps its decimal point ("1.0"), so that it is read back as a real.
static QPDFObjectHandle fixed_value(int f)
{
	std::string s = QUtil::double_to_string(ig_from_fixed(f), 5, true);
	return QPDFObjectHandle::newReal(s.find('.') == std::string::npos ? s + ".0" : s);
}

static QPDFObjectHandle name_value(void* atom) { return QPDFObjectHandle::newName(key_of(atom)); }

IG_EXPORT int CCosObj_GetType(void* o)
{
	IG_LOCK;
	if (!o) return 0;
	IG_TRY {
		switch (cos(o)->obj.getTypeCode()) {
		case ::ot_integer: return 1;
		case ::ot_real: return 2;
		case ::ot_boolean: return 3;
		case ::ot_name: return 4;
		case ::ot_string: return 5;
		case ::ot_dictionary: return 6;
		case ::ot_array: return 7;
		case ::ot_stream: return 8;
		default: return 0;
		}
	} IG_CATCH(0)
}

// One decoded stream kept between the two calls of CCosStream_GetVal.
static const void* stream_cache_owner;
static std::string stream_cache;

IG_EXPORT void* CCosObj_Delete(void* o)
{
	IG_LOCK;
	if (o == stream_cache_owner) { stream_cache_owner = nullptr; stream_cache.clear(); }
	delete cos(o);
	return nullptr;
}

IG_EXPORT void* CCosNull_Create(void)
{
	IG_LOCK;
	IG_TRY { return ig_cos(DocPtr(), QPDFObjectHandle::newNull()); } IG_CATCH(nullptr)
}

IG_EXPORT int CCosBool_GetVal(void* b)
{
	IG_LOCK;
	if (!b) return 0;
	IG_TRY { return cos(b)->obj.isBool() && cos(b)->obj.getBoolValue() ? 1 : 0; } IG_CATCH(0)
}

IG_EXPORT int CCosInt_GetVal(void* i)
{
	IG_LOCK;
	if (!i) return 0;
	IG_TRY {
		QPDFObjectHandle& o = cos(i)->obj;
		if (o.isInteger()) return o.getIntValueAsInt();
		if (o.isReal()) {
			double v = o.getNumericValue();
			return v >= 2147483647.0 ? 2147483647 : v <= -2147483648.0 ? (int)-2147483648.0 : (int)v;
		}
		return 0;
	} IG_CATCH(0)
}

IG_EXPORT int CCosFixed_GetVal(void* f)
{
	IG_LOCK;
	if (!f) return 0;
	IG_TRY {
		QPDFObjectHandle& o = cos(f)->obj;
		return o.isNumber() ? ig_to_fixed(o.getNumericValue()) : 0;
	} IG_CATCH(0)
}

IG_EXPORT void* CCosName_GetVal(void* n)
{
	IG_LOCK;
	if (!n) return nullptr;
	IG_TRY {
		QPDFObjectHandle& o = cos(n)->obj;
		return o.isName() ? ig_atom(o.getName().substr(1)) : nullptr;
	} IG_CATCH(nullptr)
}

IG_EXPORT int CCosString_GetVal(void* s, char* out, int max, int* strlen)
{
	IG_LOCK;
	IG_TRY {
		std::string t = s && cos(s)->obj.isString() ? cos(s)->obj.getUTF8Value() : "";
		if (strlen) *strlen = (int)t.size();
		return ig_out_string(t, out, max);
	} IG_CATCH(0)
}

IG_EXPORT int CCosStream_GetVal(void* s, unsigned char* data, int max, int* datalen)
{
	IG_LOCK;
	IG_TRY {
		if (datalen) *datalen = 0;
		if (!s || !cos(s)->obj.isStream()) return 0;
		if (stream_cache_owner != s || !data) {
			QPDFObjectHandle& o = cos(s)->obj;
			std::shared_ptr<Buffer> b;
			try { b = o.getStreamData(qpdf_dl_generalized); }
			catch (std::exception&) { b = o.getRawStreamData(); }
			stream_cache.assign((const char*)b->getBuffer(), b->getSize());
			stream_cache_owner = s;
		}
		if (datalen) *datalen = (int)stream_cache.size();
		if (!data || max <= 0) return 0;
		int n = (int)stream_cache.size() < max ? (int)stream_cache.size() : max;
		memcpy(data, stream_cache.data(), n);
		stream_cache_owner = nullptr;
		stream_cache.clear();
		return n;
	} IG_CATCH(0)
}

IG_EXPORT void* CCosStream_GetDict(void* s)
{
	IG_LOCK;
	if (!s) return nullptr;
	IG_TRY {
		return cos(s)->obj.isStream() ? ig_cos(cos(s)->doc, cos(s)->obj.getDict()) : nullptr;
	} IG_CATCH(nullptr)
}

IG_EXPORT int CCosArray_GetLength(void* a)
{
	IG_LOCK;
	if (!a) return 0;
	IG_TRY { return cos(a)->obj.isArray() ? cos(a)->obj.getArrayNItems() : 0; } IG_CATCH(0)
}

IG_EXPORT void CCosArray_Put(void* a, int pos, void* obj)
{
	IG_LOCK;
	if (!a || !obj) return;
	IG_TRY { array_set(cos(a), pos, value_for(cos(a), cos(obj)->obj, false)); } IG_CATCH_VOID
}

IG_EXPORT void CCosArray_PutInt(void* a, int pos, unsigned short indirect, int v)
{
	IG_LOCK;
	if (!a) return;
	IG_TRY { array_set(cos(a), pos, value_for(cos(a), QPDFObjectHandle::newInteger(v), indirect)); } IG_CATCH_VOID
}

IG_EXPORT void CCosArray_PutFixed(void* a, int pos, unsigned short indirect, int fixedValue)
{
	IG_LOCK;
	if (!a) return;
	IG_TRY { array_set(cos(a), pos, value_for(cos(a), fixed_value(fixedValue), indirect)); } IG_CATCH_VOID
}

IG_EXPORT void CCosArray_PutBool(void* a, int pos, unsigned short indirect, unsigned short v)
{
	IG_LOCK;
	if (!a) return;
	IG_TRY { array_set(cos(a), pos, value_for(cos(a), QPDFObjectHandle::newBool(v != 0), indirect)); } IG_CATCH_VOID
}

IG_EXPORT void CCosArray_PutName(void* a, int pos, unsigned short indirect, void* atom)
{
	IG_LOCK;
	if (!a) return;
	IG_TRY { if (!key_of(atom).empty()) array_set(cos(a), pos, value_for(cos(a), name_value(atom), indirect)); } IG_CATCH_VOID
}

IG_EXPORT void* CCosArray_Get(void* a, unsigned int pos)
{
	IG_LOCK;
	if (!a) return nullptr;
	IG_TRY {
		QPDFObjectHandle& o = cos(a)->obj;
		bool in = o.isArray() && pos < (unsigned int)o.getArrayNItems();
		return ig_cos(cos(a)->doc, in ? o.getArrayItem((int)pos) : QPDFObjectHandle::newNull());
	} IG_CATCH(nullptr)
}

IG_EXPORT void CCosArray_Remove(void* a, void* obj)
{
	IG_LOCK;
	if (!a || !obj || !cos(a)->obj.isArray()) return;
	IG_TRY {
		QPDFObjectHandle& o = cos(a)->obj;
		QPDFObjectHandle x = cos(obj)->obj;
		int n = o.getArrayNItems();
		for (int i = 0; i < n; i++) {
			QPDFObjectHandle it = o.getArrayItem(i);
			bool same = it.isIndirect() || x.isIndirect()
				? it.isIndirect() && x.isIndirect() && it.getObjGen() == x.getObjGen()
				: it.getTypeCode() == x.getTypeCode() && it.unparse() == x.unparse();
			if (same) { o.eraseItem(i); touch(cos(a)); return; }
		}
	} IG_CATCH_VOID
}

IG_EXPORT void CCosArray_RemoveNth(void* a, int pos)
{
	IG_LOCK;
	if (!a) return;
	IG_TRY {
		QPDFObjectHandle& o = cos(a)->obj;
		if (o.isArray() && pos >= 0 && pos < o.getArrayNItems()) { o.eraseItem(pos); touch(cos(a)); }
	} IG_CATCH_VOID
}

IG_EXPORT void CCosDict_Put(void* d, void* key, void* obj)
{
	IG_LOCK;
	if (!d || !obj) return;
	IG_TRY { dict_set(cos(d), key, value_for(cos(d), cos(obj)->obj, false)); } IG_CATCH_VOID
}

IG_EXPORT void CCosDict_PutInt(void* d, void* key, unsigned short flags, int v)
{
	IG_LOCK;
	if (!d) return;
	IG_TRY { dict_set(cos(d), key, value_for(cos(d), QPDFObjectHandle::newInteger(v), flags)); } IG_CATCH_VOID
}

IG_EXPORT void CCosDict_PutFixed(void* d, void* key, unsigned short flags, int fixedValue)
{
	IG_LOCK;
	if (!d) return;
	IG_TRY { dict_set(cos(d), key, value_for(cos(d), fixed_value(fixedValue), flags)); } IG_CATCH_VOID
}

IG_EXPORT void CCosDict_PutBool(void* d, void* key, unsigned short flags, unsigned short v)
{
	IG_LOCK;
	if (!d) return;
	IG_TRY { dict_set(cos(d), key, value_for(cos(d), QPDFObjectHandle::newBool(v != 0), flags)); } IG_CATCH_VOID
}

IG_EXPORT void CCosDict_PutName(void* d, void* key, unsigned short flags, void* nameAtom)
{
	IG_LOCK;
	if (!d) return;
	IG_TRY { if (!key_of(nameAtom).empty()) dict_set(cos(d), key, value_for(cos(d), name_value(nameAtom), flags)); } IG_CATCH_VOID
}

IG_EXPORT int CCosDict_Known(void* d, void* key)
{
	IG_LOCK;
	if (!d) return 0;
	IG_TRY {
		std::string k = key_of(key);
		QPDFObjectHandle& o = cos(d)->obj;
		return !k.empty() && o.isDictionary() && o.hasKey(k) && !o.getKey(k).isNull() ? 1 : 0;
	} IG_CATCH(0)
}

IG_EXPORT void* CCosDict_Get(void* d, void* key)
{
	IG_LOCK;
	if (!d) return nullptr;
	IG_TRY {
		std::string k = key_of(key);
		QPDFObjectHandle& o = cos(d)->obj;
		bool in = !k.empty() && o.isDictionary() && o.hasKey(k);
		return ig_cos(cos(d)->doc, in ? o.getKey(k) : QPDFObjectHandle::newNull());
	} IG_CATCH(nullptr)
}

IG_EXPORT void CCosDict_Remove(void* d, void* key)
{
	IG_LOCK;
	if (!d) return;
	IG_TRY {
		std::string k = key_of(key);
		QPDFObjectHandle& o = cos(d)->obj;
		if (!k.empty() && o.isDictionary() && o.hasKey(k)) { o.removeKey(k); touch(cos(d)); }
	} IG_CATCH_VOID
}
